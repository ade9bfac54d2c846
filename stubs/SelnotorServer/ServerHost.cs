// Stand-in for the Selnotor backend server (not available here): the endpoints the app's web
// backend calls, each tenant under its domain: POST /{domain}/token and /{domain}/api/...
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Selnotor.Shared.Contracts.API;
using Selnotor.Shared.Contracts.API.Messages;
using Selnotor.Shared.Core.Extensions.Models;

namespace SelnotorServer
{
    public static class ServerHost
    {
        /// <summary>
        /// Starts the server on the given address (port 0 takes a free port) and returns it with
        /// the address it listens on.
        /// </summary>
        public static async Task<(WebApplication app, string url)> Start(string url)
        {
            var app = Create(new[] { "--urls", url });
            await app.StartAsync();
            return (app, app.Urls.First());
        }

        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            // The messages keep the contracts' own property names.
            builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
            var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            builder.Services.AddSingleton(store);
            var app = builder.Build();

            app.MapPost("/{domain}/token", async (string domain, HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                lock (store)
                {
                    var account = form["client_id"] != "Selnotor.Client" ? null
                        : form["grant_type"] == "password" ? store.FindUser(domain, form["username"], form["password"])
                        : form["grant_type"] == "refresh_token" ? store.FindRefreshToken(domain, form["refresh_token"])
                        : null;
                    if (account == null)
                    {
                        return Results.BadRequest(new Dictionary<string, string> { ["error"] = "invalid_grant" });
                    }
                    var grant = store.Issue(account, form["grant_type"] == "refresh_token" ? (string)form["refresh_token"] : null);
                    return Results.Ok(new Dictionary<string, object>
                    {
                        ["access_token"] = grant.AccessToken,
                        ["token_type"] = "bearer",
                        ["expires_in"] = Store.AccessTokenSeconds,
                        ["refresh_token"] = grant.RefreshToken,
                        ["userName"] = account.Information.Username
                    });
                }
            });

            var api = app.MapGroup("/{domain}/api").AddEndpointFilter(async (context, next) =>
            {
                var http = context.HttpContext;
                var header = http.Request.Headers.Authorization.ToString();
                Account account;
                lock (store)
                {
                    account = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
                        ? store.Authorize((string)http.GetRouteValue("domain"), header.Substring(7).Trim())
                        : null;
                }
                if (account == null)
                {
                    return Results.Unauthorized();
                }
                http.Items[nameof(Account)] = account;
                return await next(context);
            });

            api.MapGet("/user", (HttpContext http) => Caller(http).Information);
            api.MapGet("/companies", (HttpContext http) => List(Caller(http).Tenant.Companies));
            api.MapGet("/timeentrytypes", (HttpContext http) => List(Caller(http).Tenant.TimeEntryTypes));
            api.MapGet("/jobs", (HttpContext http, string from, string to) =>
                List(Caller(http).Jobs.Where(job => job.StartDate < Date(to) && (job.EndDate == null || job.EndDate >= Date(from)))));

            api.MapGet("/timeentries", (HttpContext http, string from, string to) =>
            {
                lock (store)
                {
                    return List(InRange(Caller(http), from, to));
                }
            });
            api.MapPost("/timeentries", (HttpContext http, ResponseList<TimeEntry> body) => SaveTimeEntries(store, Caller(http), body));
            api.MapPut("/timeentries", (HttpContext http, ResponseList<TimeEntry> body) => SaveTimeEntries(store, Caller(http), body));
            api.MapDelete("/timeentries", (HttpContext http, [FromBody] ResponseList<Guid> body) =>
            {
                lock (store)
                {
                    var entries = Caller(http).TimeEntries;
                    var deleted = body.Data.Where(id => entries.RemoveAll(entry => entry.Id == id) > 0).ToList();
                    return List(deleted);
                }
            });

            api.MapGet("/amendments", (HttpContext http) =>
            {
                lock (store)
                {
                    return List(Caller(http).Amendments);
                }
            });
            api.MapPost("/amendments/accept", (HttpContext http, ResponseList<AmendmentAccepted> body) =>
                SetStatus(store, Caller(http), body.Data.Select(accepted => (accepted.Id, (AmendmentMessage)null)), AmendmentStatus.Accepted));
            api.MapPost("/amendments/reject", (HttpContext http, ResponseList<AmendmentRejected> body) =>
                SetStatus(store, Caller(http), body.Data.Select(rejected => (rejected.Id, rejected.Message)), AmendmentStatus.Rejected));

            api.MapPost("/device", (HttpContext http, Device device) =>
            {
                lock (store)
                {
                    Caller(http).Devices[device.DeviceId] = device;
                }
                return Results.Ok();
            });
            api.MapDelete("/device", (HttpContext http, string deviceid) =>
            {
                lock (store)
                {
                    return Caller(http).Devices.Remove(deviceid) ? Results.Ok() : Results.NotFound();
                }
            });

            api.MapPost("/file", async (HttpContext http, HttpRequest request) => await StoreFile(store, Caller(http), await request.ReadFormAsync()));
            api.MapGet("/file/{id:guid}/data", (HttpContext http, Guid id) =>
            {
                lock (store)
                {
                    return Caller(http).Tenant.Files.TryGetValue(id, out var file)
                        ? Results.File(file.Data, file.Information.MimeType ?? "application/octet-stream")
                        : Results.NotFound();
                }
            });
            api.MapDelete("/file/{id:guid}", (HttpContext http, Guid id) =>
            {
                lock (store)
                {
                    return Caller(http).Tenant.Files.Remove(id) ? Results.Ok() : Results.NotFound();
                }
            });

            api.MapGet("/Report/EmployeeTimeReport", (HttpContext http, string from, string to) =>
            {
                lock (store)
                {
                    var account = Caller(http);
                    var pdf = Report.EmployeeTimeReport(account, account.Tenant.TimeEntryTypes, Date(from), Date(to), InRange(account, from, to));
                    return Results.File(pdf, "application/pdf", "EmployeeTimeReport.pdf");
                }
            });

            return app;
        }

        private static Account Caller(HttpContext http) => (Account)http.Items[nameof(Account)];

        private static ResponseList<T> List<T>(IEnumerable<T> items) => new ResponseList<T>(items.ToList());

        /// <summary>
        /// Query dates come as a bare date with an offset (2024-03-01Z, 2024-03-01+02:00) or as a
        /// full round-trip timestamp.
        /// </summary>
        private static DateTime Date(string value)
            => DateTimeOffset.ParseExact(value, new[] { "yyyy-MM-dd'Z'", "yyyy-MM-ddzzz", "O" }, CultureInfo.InvariantCulture,
                                         DateTimeStyles.AssumeUniversal).UtcDateTime;

        private static List<TimeEntry> InRange(Account account, string from, string to)
            => account.TimeEntries.Where(entry => entry.StartTime < Date(to) && entry.EndTime > Date(from))
                      .OrderBy(entry => entry.StartTime).ToList();

        /// <summary>
        /// Adds new entries and replaces known ones by Id; answers the saved copies.
        /// </summary>
        private static ResponseList<TimeEntry> SaveTimeEntries(Store store, Account account, ResponseList<TimeEntry> body)
        {
            lock (store)
            {
                foreach (var entry in body.Data)
                {
                    account.TimeEntries.RemoveAll(known => known.Id == entry.Id);
                    account.TimeEntries.Add(entry);
                }
                return List(body.Data);
            }
        }

        /// <summary>
        /// An accepted amendment's times, type and cost centres become its time entry's; a
        /// rejection keeps the user's message.
        /// </summary>
        private static ResponseList<Amendment> SetStatus(Store store, Account account, IEnumerable<(Guid id, AmendmentMessage message)> answers, AmendmentStatus status)
        {
            lock (store)
            {
                var changed = new List<Amendment>();
                foreach (var (id, message) in answers)
                {
                    var amendment = account.Amendments.FirstOrDefault(known => known.Id == id);
                    if (amendment == null)
                    {
                        continue;
                    }
                    amendment.Status = status;
                    if (message != null)
                    {
                        amendment.Messages.Add(message);
                    }
                    var entry = account.TimeEntries.FirstOrDefault(known => known.Id == amendment.TimeEntryId);
                    if (status == AmendmentStatus.Accepted && entry != null)
                    {
                        entry.StartTime = amendment.StartTime;
                        entry.EndTime = amendment.EndTime;
                        entry.UseOptionalBreaks = amendment.UseOptionalBreaks;
                        entry.CostcenterId = amendment.CostcenterId;
                        entry.SubcostcenterId = amendment.SubcostcenterId;
                        entry.TypeId = amendment.TimeEntryTypeId;
                        var job = account.Jobs.First(known => known.Id == entry.JobId);
                        (entry.Duration, entry.Breaks) = entry.TotalDuration<IList<WorkingTime>, ClockInOut, IList<Holiday>>(
                            job.WorkingTimeModel.WorkingTimes,
                            job.HolidayCalendar?.Holidays,
                            account.Tenant.TimeEntryTypes.First(type => type.Id == entry.TypeId).IsProductive);
                    }
                    changed.Add(amendment);
                }
                return List(changed);
            }
        }

        /// <summary>
        /// Multipart upload: the file part is named by the file's id; a JSON part with its
        /// information comes along when the file is new, else the known information is kept.
        /// </summary>
        private static async Task<IResult> StoreFile(Store store, Account account, IFormCollection form)
        {
            var part = form.Files.FirstOrDefault();
            if (part == null || !Guid.TryParse(part.Name, out var id))
            {
                return Results.BadRequest();
            }
            var json = form.Keys.Select(key => form[key].ToString()).FirstOrDefault(value => value.TrimStart().StartsWith("{"));
            var data = new MemoryStream();
            await part.CopyToAsync(data);
            lock (store)
            {
                account.Tenant.Files.TryGetValue(id, out var known);
                var information = json != null
                    ? JsonSerializer.Deserialize<FileInformation>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true })
                    : known?.Information;
                if (information == null)
                {
                    return Results.NotFound();
                }
                information.Id = id;
                account.Tenant.Files[id] = new StoredFile { Information = information, Data = data.ToArray() };
                return Results.Ok(information);
            }
        }
    }
}
