/*
 * Holds the application's settings as key/value text read from an XML asset and returns them as
 * typed, range-checked properties. LoadSettings resolves the platform service from the MvvmCross
 * container, opens the asset on a worker thread, finds the first "configuration" element and lets
 * ReadAllConfigValues copy each "add" entry into the shared concurrent dictionary. Each getter
 * first calls CheckKey, which reloads the default asset when its key is absent. The numeric
 * getters then parse the text and throw when the number is out of range, so a bad value surfaces
 * on every read rather than at load time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.Extensions.Logging;
using MvvmCross;
using Selnotor.DataModels.Services;

namespace Selnotor.BusinessLayer.Services
{
    public sealed class AppSettingsService : IAppSettingsService
    {
        /// <summary>
        /// The text of these constants, not their field names, must match the key attributes in the
        /// config file; the retry entries, for instance, are read from "WebBackendRetries" and
        /// "WebBackendRetrydelayInSeconds".
        /// </summary>
        private static readonly string WebBackendRootKey = "WebBackendRoot";
        private static readonly string WebBackendLoginTimeoutInSecondsKey = "WebBackendLoginTimeoutInSeconds";
        private static readonly string WebBackendCommunicationTimeoutInSecondsKey = "WebBackendCommunicationTimeoutInSeconds";
        private static readonly string WebBackendCommunicationRetriesKey = "WebBackendRetries";
        private static readonly string WebBackendCommunicationRetrydelayInSecondsKey = "WebBackendRetrydelayInSeconds";
        private static readonly string UserRefreshTokenExpirationKey = "UserRefreshTokenExpirationKey";
        
        /// <summary>
        /// FileCacheService.CleanupCache also reads CacheMaxImages, as the entry count above which
        /// it trims the file cache.
        /// </summary>
        private static readonly string CacheImageSizeKey = "CacheImageSize";
        private static readonly string CacheMaxImagesKey = "CacheMaxImages";
        private static readonly string CacheImageQualityKey = "CacheImageQuality";
        
        private static readonly string SyncAtLeastEveryMinutesKey = "SyncAtLeastEveryMinutes";
        private static readonly string SyncAgainOnlyAfterMinutesKey = "SyncAgainOnlyAfterMinutes";
        
        /// <summary>
        /// Keys are compared case-sensitively; a later "add" entry with the same key overwrites the
        /// earlier one. Concurrent, as loads on worker threads fill it while properties read it.
        /// </summary>
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, string> settings;

        private readonly ILogger log;

        /// <summary>
        /// The store starts empty; nothing is read until LoadSettings runs or a getter's CheckKey
        /// triggers a reload.
        /// </summary>
        public AppSettingsService(ILoggerFactory logProvider)
        {
            this.log = logProvider.CreateLogger<AppSettingsService>();
            this.settings = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
        }

        /// <exception cref="Exception"></exception>
        public TimeSpan UserRefreshTokenExpiration {
            // The value is whole seconds, so "3600" yields one hour, and zero or less throws.
            // int.Parse throws FormatException on non-numeric text and OverflowException beyond
            // the int range, as in every numeric getter here.
            get
            {
                CheckKey(UserRefreshTokenExpirationKey);
                int userRefreshTokenExpirationSeconds = int.Parse(this.settings[UserRefreshTokenExpirationKey]);
                if (userRefreshTokenExpirationSeconds <= 0)
                    throw new Exception($"RefreshToken expiration is too small with '{userRefreshTokenExpirationSeconds}' seconds.");
                return TimeSpan.FromSeconds(userRefreshTokenExpirationSeconds);
            }
        }

        public string WebBackendRoot
        {
            get
            {
                // Returned as stored, without checks; an "add" entry that lacks a value attribute
                // stores null, which is handed back here.
                CheckKey(WebBackendRootKey);
                return this.settings[WebBackendRootKey];
            }
        }
        
        public int WebBackendRetries
        {
            get
            {
                CheckKey(WebBackendCommunicationRetriesKey);
                int retries = int.Parse(this.settings[WebBackendCommunicationRetriesKey]);

                if (retries < 0)
                    throw new Exception($"Communication Retries is too small with '{retries}'.");

                return retries;
            }
        }
        
        public TimeSpan WebBackendCommunicationRetrydelay
        {
            get
            {
                CheckKey(WebBackendCommunicationRetrydelayInSecondsKey);
                int delayInSeconds = int.Parse(this.settings[WebBackendCommunicationRetrydelayInSecondsKey]);
                // A delay of 0 is accepted and negatives throw; "5" gives 00:00:05.
                if (delayInSeconds < 0)
                    throw new Exception($"Communication retry delay is too small with '{delayInSeconds}'.");
                return TimeSpan.FromSeconds(delayInSeconds);
            }
        }

        public TimeSpan WebBackendCommunicationTimeout
        {
            get
            {
                CheckKey(WebBackendCommunicationTimeoutInSecondsKey);
                int timeoutInSeconds = int.Parse(this.settings[WebBackendCommunicationTimeoutInSecondsKey]);
                // Both timeouts need at least one second: "30" gives 00:00:30, while "0" throws.
                if (timeoutInSeconds <= 0)
                    throw new Exception($"Communication Timeout is too small with '{timeoutInSeconds}'.");
                return TimeSpan.FromSeconds(timeoutInSeconds);
            }
        }
        
        public TimeSpan WebBackendLoginTimeout
        {
            get
            {
                CheckKey(WebBackendLoginTimeoutInSecondsKey);
                int timeoutInSeconds = int.Parse(this.settings[WebBackendLoginTimeoutInSecondsKey]);
                if (timeoutInSeconds <= 0)
                    throw new Exception($"Login Timeout is too small with '{timeoutInSeconds}'.");
                return TimeSpan.FromSeconds(timeoutInSeconds);
            }
        }

        public int CacheImageSize {
            get
            {
                CheckKey(CacheImageSizeKey);
                int imageSize = int.Parse(this.settings[CacheImageSizeKey]);
                // The lower bound is 100 and there is no upper one: "99" throws and "100" passes.
                if (imageSize < 100)
                    throw new Exception($"Image Size is too small with '{imageSize}' (min. 100).");
                return imageSize;
            }
        }

        public int CacheMaxImages {
            get
            {
                CheckKey(CacheMaxImagesKey);
                int setting = int.Parse(this.settings[CacheMaxImagesKey]);
                if (setting < 10)
                    throw new Exception($"Amount of cached Images is too small with '{setting}' (min. 10).");
                return setting;
            }
        }

        public int CacheImageQuality {
            get
            {
                CheckKey(CacheImageQualityKey);
                int quality = int.Parse(this.settings[CacheImageQualityKey]);
                // Value for JpegQuality is between 0 and 100
                if (quality < 0 || quality > 100)
                    throw new Exception($"Value for Image Quality is in wrong Range. Value is '{quality}' (allowed 0-100).");
                return quality;
            }
        }
        
        public int SyncAtLeastEveryMinutes {
            get
            {
                CheckKey(SyncAtLeastEveryMinutesKey);
                int minutes = int.Parse(this.settings[SyncAtLeastEveryMinutesKey]);
                if (minutes < 1)
                    throw new Exception($"Value for Sync at least every Minutes is in wrong Range. Value is '{minutes}' (allowed 1,2,3,..).");
                return minutes;
            }
        }
        
        public int SyncAgainOnlyAfterMinutes {
            get
            {
                CheckKey(SyncAgainOnlyAfterMinutesKey);
                int minutes = int.Parse(this.settings[SyncAgainOnlyAfterMinutesKey]);
                if (minutes < 0)
                    throw new Exception($"Value for Sync at least every Minutes is in wrong Range. Value is '{minutes}' (allowed 0,1,2,..).");
                return minutes;
            }
        }

        /// <summary>
        /// The platform service is resolved at call time, before the try, so an error from
        /// resolving it is not caught below. The name gets ".config" appended, so the default reads
        /// "AppSettings.config".
        /// </summary>
        public async Task LoadSettings(string name = "AppSettings")
        {
            var platformTasksService = Mvx.IoCProvider.Resolve<IPlatformTasksService>();
            string fileName = name + ".config";
            try
            {            
                // Any exception inside, from opening the stream to malformed XML, is caught below
                // and only logged. Callers never see it, and entries stored before the failure
                // stay in the dictionary.
                await Task.Run(() =>
                {
                    using (Stream stream = platformTasksService.CreateStreamForAsset(fileName))
                    {
                        // A null stream means the asset does not exist; the load ends with a
                        // warning and leaves the dictionary unchanged.
                        if (stream == null)
                        {
                            log.LogWarning("Application configuration named '{0}' doesn't exist.", fileName);
                            return;
                        }
                        using (XmlReader reader = XmlReader.Create(stream))
                        {
                            while (reader.Read())
                            {
                                // Only the first element named "configuration" is read; the load
                                // ends after it, so content further on is ignored.
                                if (reader.Name == "configuration")
                                {
                                    ReadAllConfigValues(reader);
                                    return;
                                }
                            }
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                log.LogWarning(ex, "Failed to read application configuration named '{0}'.", fileName);
            }
        }
        
        /// <summary>
        /// Entries already loaded stay during a reload, and entries in the file overwrite them. A
        /// missing or unreadable file leaves the key absent, which then throws "Missing
        /// configuration value".
        /// </summary>
        private void CheckKey(string key) {
            if (this.settings.ContainsKey(key))
            {
                return;
            }
            // try loading settings again.
            Task.Run(async () => await this.LoadSettings()).Wait();
            if (!this.settings.ContainsKey(key)) {
                throw new Exception($"Missing configuration value '{key}'.");
            }
        }

        /// <summary>
        /// Entered with the reader on the configuration start element. It remembers that element's
        /// name and reads forward until the element's end tag, storing every "add" element it finds
        /// in between, at any depth.
        /// </summary>
        private void ReadAllConfigValues(XmlReader reader)
        {
            string name = reader.Name;
            while (reader.Read())
            {
                if (reader.Name.Equals(name) && reader.NodeType == XmlNodeType.EndElement)
                    return;

                // The element name matches case-insensitively. End tags of "add" also match, but
                // they have no attributes, so GetAttribute returns null and the key check below
                // skips them.
                if (reader.Name.Equals("add", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        string value = reader.GetAttribute("value");
                        string key = reader.GetAttribute("key");
                        // Entries with a missing or empty key are dropped; a missing value
                        // attribute is stored as null.
                        if (!string.IsNullOrEmpty(key)) {
                            if (this.settings.ContainsKey(key)) {
                                this.settings[key] = value;
                            } else {
                                this.settings[key] = value;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing entry is logged and skipped, and reading continues with the
                        // next node.
                        log.LogWarning(ex, "Failed to read setting from configuration: '{0}'.", reader.ToString());
                    }
                }
            }
        }
    }
}
