/*
 * Persists the login state in the cross-platform settings store under fixed keys: refresh token,
 * username, domain, last refresh time and the user information as JSON. Each property reads the
 * store on every access and does not cache, so a value changed by Save or Remove shows on the next
 * read. The constructor subscribes to ResetClient messages and clears the session values on
 * logout. Username and domain are not cleared, so they survive a logout.
 */
using System;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using Plugin.Settings;
using Selnotor.BusinessLayer.ApplicationMessages;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;

namespace Selnotor.Client.Shared.Services
{
    public sealed class SecureAccountStorageService : ISecureAccountStorageService
    {
        private const string SettingsRefreshTokenKey = "secured_refresh_token";
        private static readonly string SettingsRefreshTokenDefault = string.Empty;

        private const string SettingsDomainKey = "secured_domain";
        private const string SettingsUsernameKey = "secured_username";
        private static readonly string SettingsUsernameDefault = string.Empty;

        private const string SettingsUserKey = "secured_user";

        private const string SettingsLastRefreshKey = "secured_last_refresh";
        /// <summary>
        /// When no domain has been saved, Domain returns this value rather than an empty string.
        /// </summary>
        private static readonly string SettingsDomainDefault = "intern";

        /// <summary>
        /// The messenger holds its subscribers weakly, so the token is kept for the service's life.
        /// </summary>
        private readonly MvxSubscriptionToken resetClientToken;

        public SecureAccountStorageService(IMvxMessenger messenger)
        {
            // Only a ResetClient with reason Logout calls Remove; messages with any other reason
            // leave the stored values untouched.
            resetClientToken = messenger.Subscribe<ResetClient>((msg) =>
            {
                if (msg.Reason == ResetClientReason.Logout) Remove();
            });
        }

        public string RefreshToken =>
            CrossSettings.Current.GetValueOrDefault(SettingsRefreshTokenKey, SettingsRefreshTokenDefault);

        public string Username =>
            CrossSettings.Current.GetValueOrDefault(SettingsUsernameKey, SettingsUsernameDefault);

        public string Domain => CrossSettings.Current.GetValueOrDefault(SettingsDomainKey, SettingsDomainDefault);

        /// <summary>
        /// Returns DateTime.MinValue when no login has been saved yet, or after Remove has run.
        /// </summary>
        public DateTime LastRefresh => CrossSettings.Current.GetValueOrDefault(SettingsLastRefreshKey, DateTime.MinValue);

        public UserInformation User
        {
            get
            {
                try
                {
                    // A null default makes a missing key fall through to return null. Any
                    // exception while reading or deserializing is swallowed and also gives null.
                    var userInfo = CrossSettings.Current.GetValueOrDefault(SettingsUserKey, (string)null);
                    if (!string.IsNullOrEmpty(userInfo))
                        return JsonConvert.DeserializeObject<UserInformation>(userInfo);
                }
                catch
                {
                }

                return null;
            }
        }

        /// <summary>
        /// Saving a null user stores the JSON text "null", which deserializes back to null on the
        /// next read of User.
        /// </summary>
        public void Save(UserInformation user) =>
            CrossSettings.Current.AddOrUpdateValue(SettingsUserKey, JsonConvert.SerializeObject(user));

        /// <summary>
        /// After this runs, RefreshToken reads as an empty string, LastRefresh as DateTime.MinValue
        /// and User as null, while Username and Domain keep their values.
        /// </summary>
        public void Remove()
        {
            CrossSettings.Current.Remove(SettingsRefreshTokenKey);
            CrossSettings.Current.Remove(SettingsLastRefreshKey);
            CrossSettings.Current.Remove(SettingsUserKey);
        }

        /// <summary>
        /// Leaves the user information unchanged. Each call also stamps LastRefresh with the
        /// current UTC time.
        /// </summary>
        public void Save(string refreshToken, string username, string domain)
        {
            CrossSettings.Current.AddOrUpdateValue(SettingsRefreshTokenKey, refreshToken);
            CrossSettings.Current.AddOrUpdateValue(SettingsUsernameKey, username);
            CrossSettings.Current.AddOrUpdateValue(SettingsDomainKey, domain);
            CrossSettings.Current.AddOrUpdateValue(SettingsLastRefreshKey, DateTime.UtcNow);
        }
    }
}
