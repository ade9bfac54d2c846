// Stand-in for the Selnotor backend server (not available here): the tenants, their users and
// data, read from seed.json, and what clients send, kept in memory; the OAuth2 tokens it issued.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using Selnotor.Shared.Contracts.API.Messages;

namespace SelnotorServer
{
    public sealed class Tenant
    {
        public string Domain { get; set; }
        public List<Company> Companies { get; set; }
        public List<TimeEntryType> TimeEntryTypes { get; set; }
        public List<Account> Users { get; set; }
        [JsonIgnore] public Dictionary<Guid, StoredFile> Files { get; } = new Dictionary<Guid, StoredFile>();
    }

    public sealed class Account
    {
        public string Password { get; set; }
        public UserInformation Information { get; set; }
        public List<Job> Jobs { get; set; }
        public List<TimeEntry> TimeEntries { get; set; }
        public List<Amendment> Amendments { get; set; }
        [JsonIgnore] public Dictionary<string, Device> Devices { get; } = new Dictionary<string, Device>();
        [JsonIgnore] public Tenant Tenant { get; set; }
    }

    public sealed class StoredFile
    {
        public FileInformation Information { get; set; }
        public byte[] Data { get; set; }
    }

    public sealed class Grant
    {
        public Account Account { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime ExpiresAt { get; set; }
    }

    public sealed class Store
    {
        public const int AccessTokenSeconds = 3600;

        private readonly Dictionary<string, Grant> accessTokens = new Dictionary<string, Grant>();
        private readonly Dictionary<string, Account> refreshTokens = new Dictionary<string, Account>();

        public List<Tenant> Tenants { get; set; }

        /// <summary>
        /// The seed's time entries and amendments are moved into the current month, keeping
        /// weekday and time.
        /// </summary>
        public static Store Load(string path)
        {
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, Converters = { new JsonStringEnumConverter() } };
            var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options);
            foreach (var account in store.Tenants.SelectMany(tenant => tenant.Users.Select(user => (tenant, user))))
            {
                account.user.Tenant = account.tenant;
                foreach (var entry in account.user.TimeEntries)
                {
                    (entry.StartTime, entry.EndTime) = (ToCurrentMonth(entry.StartTime), ToCurrentMonth(entry.EndTime));
                }
                foreach (var amendment in account.user.Amendments)
                {
                    (amendment.StartTime, amendment.EndTime) = (ToCurrentMonth(amendment.StartTime), ToCurrentMonth(amendment.EndTime));
                    foreach (var message in amendment.Messages)
                    {
                        message.Date = ToCurrentMonth(message.Date);
                    }
                }
            }
            return store;
        }

        /// <summary>
        /// The same day of the current month, moved forward to the seed date's weekday, so
        /// consecutive work days stay work days.
        /// </summary>
        private static DateTime ToCurrentMonth(DateTime date)
        {
            var moved = date.AddMonths((DateTime.Today.Year - date.Year) * 12 + DateTime.Today.Month - date.Month);
            return moved.AddDays(((int)date.DayOfWeek - (int)moved.DayOfWeek + 7) % 7);
        }

        /// <summary>
        /// Password grant: the domain's user with that name and password, else null.
        /// </summary>
        public Account FindUser(string domain, string username, string password)
            => Tenants.FirstOrDefault(t => string.Equals(t.Domain, domain, StringComparison.OrdinalIgnoreCase))?
                      .Users.FirstOrDefault(u => string.Equals(u.Information.Username, username, StringComparison.OrdinalIgnoreCase)
                                                 && u.Password == password);

        /// <summary>
        /// Refresh grant: the user the refresh token was issued to in that domain, else null.
        /// </summary>
        public Account FindRefreshToken(string domain, string refreshToken)
            => refreshToken != null && refreshTokens.TryGetValue(refreshToken, out var account)
               && string.Equals(account.Tenant.Domain, domain, StringComparison.OrdinalIgnoreCase)
                ? account
                : null;

        /// <summary>
        /// A new access token; the refresh token is kept when given, else a new one is issued.
        /// </summary>
        public Grant Issue(Account account, string refreshToken = null)
        {
            var grant = new Grant
                        {
                                Account = account,
                                AccessToken = NewToken(),
                                RefreshToken = refreshToken ?? NewToken(),
                                ExpiresAt = DateTime.UtcNow.AddSeconds(AccessTokenSeconds)
                        };
            refreshTokens[grant.RefreshToken] = account;
            accessTokens[grant.AccessToken] = grant;
            return grant;
        }

        /// <summary>
        /// The user of an access token issued for that domain and not yet expired, else null.
        /// </summary>
        public Account Authorize(string domain, string accessToken)
            => accessToken != null && accessTokens.TryGetValue(accessToken, out var grant) && grant.ExpiresAt > DateTime.UtcNow
               && string.Equals(grant.Account.Tenant.Domain, domain, StringComparison.OrdinalIgnoreCase)
                ? grant.Account
                : null;

        private static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
    }
}
