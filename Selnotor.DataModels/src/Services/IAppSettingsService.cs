/*
 * Read-only backend, cache and sync settings, plus LoadSettings taking a source name that defaults
 * to "AppSettings".
 */
using System;
using System.Threading.Tasks;

namespace Selnotor.DataModels.Services
{
    public interface IAppSettingsService
    {
        string WebBackendRoot { get; }

        int WebBackendRetries { get; }
        /// <summary>
        /// Retry delay and timeouts are TimeSpans, while the sync intervals are whole minutes as
        /// int.
        /// </summary>
        TimeSpan WebBackendCommunicationRetrydelay { get; }
        TimeSpan WebBackendCommunicationTimeout { get; }
        TimeSpan WebBackendLoginTimeout { get; }
        TimeSpan UserRefreshTokenExpiration { get; }
        int CacheImageSize { get; }
        int CacheMaxImages { get; }
        int CacheImageQuality { get; }
        int SyncAtLeastEveryMinutes { get; }
        int SyncAgainOnlyAfterMinutes { get; }

        Task LoadSettings(string name = "AppSettings");
    }
}
