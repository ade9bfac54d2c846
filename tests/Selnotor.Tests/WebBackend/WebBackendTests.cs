/*
 * Runs the client's web backend services against the server started by BackendFixture: login and
 * token refresh, user information, fetching companies, jobs and entry types, writing and deleting
 * time entries, amendments, device registration, files and the monthly report. All tests share one
 * fixture, one server store and one login, so tests that spoil the tokens leave working ones
 * behind, and counts and sums are checked against the server's current data. Some assertions read
 * the server's Store straight from its service provider to see what a call changed there.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Selnotor.DataCache;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;
using Selnotor.Shared.Contracts.Abstractions.Models;
using Selnotor.WebBackend;
using SelnotorServer;
using Xunit;

namespace Selnotor.Tests.WebBackend
{
    [Collection("WebBackend")]
    public sealed class WebBackendTests
    {
        private readonly BackendFixture fixture;

        public WebBackendTests(BackendFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task Login_and_token_refresh_give_the_users_tokens()
        {
            var oauth = fixture.Resolve<IOAuth2Service>();
            var login = (UserAuthentication)await oauth.Login(BackendFixture.Username, BackendFixture.Password, "intern");
            var refreshed = (UserAuthentication)await oauth.ForceTokenRefresh(login.RefreshToken, "intern");

            Assert.Equal((BackendFixture.Username, fixture.Url + "/intern"), (login.Username, login.Server));
            Assert.True(login.AccessTokenExpiresAt > DateTimeOffset.UtcNow.AddMinutes(30));
            Assert.NotEqual(login.AccessToken, refreshed.AccessToken);
            Assert.Equal((BackendFixture.Username, "bearer"), (refreshed.Username, refreshed.AccessTokenType));
        }

        [Theory]
        [InlineData(BackendFixture.Username, "falsch", "intern")]
        public async Task Login_is_refused(string username, string password, string domain)
        {
            var oauth = fixture.Resolve<IOAuth2Service>();
            // A wrong password gives null, while an unknown refresh token gives an
            // InvalidAuthentication object, so the two failures differ by type.
            Assert.Null(await oauth.Login(username, password, domain));
            Assert.IsType<InvalidAuthentication>(await oauth.ForceTokenRefresh("unbekannt", domain));
        }

        [Fact]
        public async Task Unauthorized_call_is_answered_by_a_refresh_and_retried()
        {
            var userService = fixture.UserService;
            var refreshes = userService.Refreshes;
            // Spoils the shared token in place; the refresh inside Get replaces the whole
            // Authentication, so later tests get working tokens again.
            userService.Authentication.AccessToken = "abgelaufen";

            var user = await fixture.Resolve<IUserInformationRepository>().Get();

            Assert.Equal(("Max", "Müller", UserType.Normal), (user.Forename, user.Surename, user.UserType));
            Assert.Equal(fixture.Url + "/intern", user.OnServer);
            // Exactly one refresh: the call with the spoiled token is refused, the refresh
            // succeeds and the retried call returns the user.
            Assert.Equal(refreshes + 1, userService.Refreshes);
            Assert.NotEqual("abgelaufen", userService.Authentication.AccessToken);
        }

        [Fact]
        public async Task No_user_is_returned_when_the_refresh_is_refused()
        {
            var authentication = fixture.UserService.Authentication;
            // Both tokens are unknown to the server, so the refresh is refused and TestUserService
            // keeps this Authentication.
            fixture.UserService.Authentication = new UserAuthentication { AccessToken = "abgelaufen", RefreshToken = "unbekannt", Server = authentication.Server };
            try
            {
                Assert.Null(await fixture.Resolve<IUserInformationRepository>().Get());
            }
            finally
            {
                // Restored even when an assertion fails, because every later test in the
                // collection uses this login.
                fixture.UserService.Authentication = authentication;
            }
        }

        [Fact]
        public async Task Companies_jobs_and_types_are_fetched()
        {
            var companies = await fixture.Sync<Company>();
            var jobs = await fixture.Sync<Job>();
            var types = await fixture.Sync<TimeEntryType>();

            var company = Assert.Single(companies, c => c.Name == "Hausbau Nord GmbH");
            Assert.Equal(15, company.Settings.ClockInOutTimeSlice);
            // Assert.Equal on sequences checks element by element, so the sub cost centres must
            // come back in the server's order.
            Assert.Equal(new[] { "Rohbau", "Innenausbau" }, company.Costcenters[0].SubCostcenters.Select(s => s.Name));
            var job = Assert.Single(jobs);
            Assert.Equal(company, job.Company);
            Assert.Equal(5, job.WorkingTimeModel.WorkingTimes.Count);
            Assert.Equal(3, job.WorkingTimeModel.WorkingTimes[0].ClockInOuts.Count);
            Assert.Contains(job.HolidayCalendar.Holidays, h => h.DateOfYearCalcMode == HolidayDateOfYearCalcMode.ChristianEasterSunday);
            // One flag per type in the server's order: two productive types, then two
            // non-productive ones.
            Assert.Equal(new[] { true, true, false, false }, types.Select(t => t.IsProductive));
            Assert.True(job.LastSynchronized.HasValue);
        }

        [Fact]
        public async Task Time_entries_are_uploaded_changed_and_deleted()
        {
            var job = fixture.Resolve<IRepository<Job>>().GetAll().Single();
            var type = fixture.Resolve<IRepository<TimeEntryType>>().GetAll().First(t => t.IsProductive);
            var repository = fixture.Resolve<IWebRepository<TimeEntry>>();
            // 35 days ahead lies inside the fixture's 40-day SyncToDays.
            var day = DateTime.Today.AddDays(35);
            // The span is 8 h but Duration is sent as 7.5 h; the stored value is compared below,
            // so the server must keep the client's figure.
            var entry = new TimeEntry { Id = Guid.NewGuid(), Job = job, Type = type, StartTime = day.AddHours(7), EndTime = day.AddHours(15), Duration = 7.5m, Comment = "neu" };

            // SaveData on an unknown Id creates the entry; the returned copy must carry the same
            // Job and Type as the locally synced records.
            var created = Assert.Single(await repository.SaveData(new[] { entry }));
            created.Comment = "geändert";
            // Saving the same Id again updates the entry instead of adding one, which the Single
            // on RequestData below confirms.
            var changed = Assert.Single(await repository.SaveData(new[] { created }));
            var stored = Assert.Single(await repository.RequestData(), e => e.Id == entry.Id);
            // The random second Id matches nothing; DeleteData answers only with the ids it
            // removed.
            var deleted = await repository.DeleteData(new[] { entry.Id, Guid.NewGuid() });
            var remaining = await repository.RequestData();

            Assert.Equal((entry.Id, job, type), (created.Id, created.Job, created.Type));
            Assert.Equal(("geändert", day.AddHours(7), 7.5m), (stored.Comment, stored.StartTime, stored.Duration));
            Assert.Equal("geändert", changed.Comment);
            Assert.Equal(new[] { entry.Id }, deleted);
            Assert.DoesNotContain(remaining, e => e.Id == entry.Id);
            // Four entries remain once the new one is gone; the count relies on no earlier test
            // leaving entries on the server.
            Assert.Equal(4, remaining.Length);
        }

        [Fact]
        public async Task Time_entries_are_fetched_under_a_culture_with_another_calendar()
        {
            var culture = CultureInfo.CurrentCulture;
            // th-TH uses the Thai Buddhist calendar, whose years run 543 ahead of the Gregorian
            // ones, so dates written or read with the current culture instead of an invariant one
            // come out with other years.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("th-TH");
            try
            {
                Assert.NotEmpty(await fixture.Resolve<IWebRepository<TimeEntry>>().RequestData());
            }
            finally
            {
                // Restored in finally so later tests run under the original culture.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public async Task Amendments_are_rejected_and_accepted()
        {
            // Entries are synced first so the amendment's TimeEntry can be looked up locally and
            // compared with them.
            var entries = await fixture.Sync<TimeEntry>();
            var repository = fixture.Resolve<IWebRepository<Amendment>>();
            var amendment = (await repository.RequestData()).First();
            Assert.Equal(AmendmentStatus.Open, amendment.Status);
            Assert.Equal(entries.Single(e => e.Comment == "Bewehrung Decke"), amendment.TimeEntry);

            amendment.Status = AmendmentStatus.Rejected;
            // A message from user to controller goes with the rejection; the server must keep it
            // as the last message.
            amendment.Messages.Add(new AmendmentMessage { Id = Guid.NewGuid(), Date = DateTime.Now, Text = "Beginn war 07:30", Direction = MessageDirection.UserToController });
            var rejected = Assert.Single(await repository.SaveData(new[] { amendment }));
            amendment.Status = AmendmentStatus.Accepted;
            var accepted = Assert.Single(await repository.SaveData(new[] { amendment }));
            // Entries are fetched again to see what accepting changed on the server.
            var entry = (await fixture.Sync<TimeEntry>()).Single(e => e.Id == amendment.TimeEntry.Id);

            Assert.Equal(AmendmentStatus.Rejected, rejected.Status);
            Assert.Equal(("Beginn war 07:30", MessageDirection.UserToController), (rejected.Messages.Last().Text, rejected.Messages.Last().Direction));
            Assert.Equal(AmendmentStatus.Accepted, accepted.Status);
            // Accepting applies the amendment's start time to its time entry.
            Assert.Equal(amendment.StartTime, entry.StartTime);
        }

        [Fact]
        public async Task Device_is_registered_and_unregistered()
        {
            var repository = fixture.Resolve<IDeviceWebRepository>();
            // The devices of the first tenant's first user in the server store, indexed below by
            // device id.
            var devices = fixture.Server.Services.GetRequiredService<Store>().Tenants[0].Users[0].Devices;

            await repository.RegisterDevice(new Device("push-token", "geraet-1", "Android"));
            Assert.Equal("push-token", devices["geraet-1"].Token);
            await repository.UnregisterDevice("geraet-1");
            // Empty holds only if no other device was registered for this user.
            Assert.Empty(devices);
        }

        [Fact]
        public async Task File_is_uploaded_replaced_downloaded_and_deleted()
        {
            var repository = fixture.Resolve<IFileWebRepository>();
            var information = new FileInformation { Id = Guid.NewGuid(), OriginalFilename = "foto.jpg", Description = "Baustelle", MimeType = "image/jpeg" };

            var stored = await repository.Store(information, new byte[] { 1, 2, 3 });
            var first = await repository.Retrieve(information.Id);
            // Update replaces only the content; the description from the first upload is kept.
            var updated = await repository.Update(information.Id, new byte[] { 4, 5 });
            var second = await repository.Retrieve(information.Id);
            await repository.Delete(information.Id);

            Assert.Equal((information.Id, "foto.jpg", "image/jpeg"), (stored.Id, stored.OriginalFilename, stored.MimeType));
            Assert.Equal("Baustelle", updated.Description);
            Assert.Equal(new byte[] { 1, 2, 3 }, first);
            Assert.Equal(new byte[] { 4, 5 }, second);
            Assert.Null(await repository.Retrieve(information.Id));
        }

        [Fact]
        public async Task Report_is_a_pdf_of_the_users_entries_and_their_total()
        {
            var month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            // Latin-1 maps each byte to one character, so the PDF's bytes can be searched as text
            // without decoding errors.
            var pdf = Encoding.Latin1.GetString(await fixture.Resolve<IReportWebRepository>().EmployeeTimeReport(month, month.AddMonths(1)));

            Assert.StartsWith("%PDF-1.4", pdf);
            Assert.EndsWith("%%EOF\n", pdf);
            Assert.Contains("Zeitnachweis Max Müller", pdf);
            // The amendment test may have changed an entry's duration before.
            var total = fixture.Server.Services.GetRequiredService<Store>().Tenants[0].Users[0].TimeEntries.Sum(e => e.Duration);
            // Split yields one more part than there are matches, so this demands exactly three
            // occurrences of the label with its two spaces.
            Assert.Equal(3, pdf.Split("Arbeitszeit  ").Length - 1);
            Assert.Contains("Urlaub  8,00 h", pdf);
            // The total is formatted with German rules, a comma as decimal separator and two
            // places, as the report prints it; for example 31.5 becomes 31,50.
            Assert.Contains($"Summe {total.ToString("0.00", CultureInfo.GetCultureInfo("de-DE"))} h", pdf);
        }
    }
}
