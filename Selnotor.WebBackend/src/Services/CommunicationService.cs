/*
 * Sends REST requests to the signed-in user's backend and turns failed replies and caught
 * exceptions into a default result. Each public entry point starts a retry worker at count zero.
 * Every attempt calls Connect, which may re-authenticate and then builds a new client for the
 * user's server with a bearer header, the Json.NET serializer and a timeout. A 401 reply triggers
 * re-authentication and a recursive attempt with the count raised by one after a delay, until the
 * count exceeds WebBackendRetries. BackendRoot is overwritten on every connect.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using RestSharp;
using RestSharp.Serialization;
using Selnotor.DataModels.Services;
using Selnotor.WebBackend.Utils;

namespace Selnotor.WebBackend.Services
{
    internal sealed class CommunicationService : ICommunicationService
    {
        private readonly IAppSettingsService appSettingsService;
        private readonly IUserService userService;
        private readonly ILogger log;
        /// <summary>
        /// Server root from the most recent Connect; every attempt replaces it, so concurrent calls
        /// share whichever value was written last.
        /// </summary>
        internal string BackendRoot;

        public CommunicationService(IUserService userService, ILoggerFactory logProvider, IAppSettingsService appSettingsService)
        {
            this.log = logProvider.CreateLogger<CommunicationService>();
            this.userService = userService;
            this.appSettingsService = appSettingsService;
        }

        /// <summary>
        /// Returns response.Data on success. Not found, exhausted retries, a missing client and
        /// logged errors all yield default(T), which is null for reference types, so callers see
        /// the same result for each of them.
        /// </summary>
        public async Task<T> Execute<T>(IRestRequest request, bool autoAuthenticate = true)
        {
            return await Execute<T>(request, 0, autoAuthenticate);
        }

        public async Task Execute(IRestRequest request, bool autoAuthenticate = true)
        {
            await Execute(request, 0, autoAuthenticate);
        }

        /// <summary>
        /// Returns the raw response bytes, or null in every case where Execute&lt;T&gt; returns
        /// default.
        /// </summary>
        public async Task<byte[]> ExecuteData(IRestRequest request, bool autoAuthenticate = true)
        {
            return await ExecuteData(request, 0, autoAuthenticate);
        }

        /// <summary>
        /// Returns null without logging when the user isn't authenticated and autoAuthenticate is
        /// false, and null with an error log when re-authentication fails. Otherwise it builds a
        /// new client for every attempt.
        /// </summary>
        private async Task<IRestClient> Connect(bool autoAuthenticate = true)
        {
            if (!userService.LoggedInAuthenticated)
            {
                if (!autoAuthenticate)
                {
                    return null;
                }

                if (!await userService.ReAuthenticateWithServer())
                {
                    log.LogError("Reauthentication with server failed.");
                    return null;
                }
            }

            // Read after any re-authentication, so the client targets the server of the current
            // user.
            BackendRoot = userService.User.OnServer;

            RestClient client = new RestClient(BackendRoot + "/api");
            client.Authenticator = new SelnotorRequestHeaderAuthenticator(userService);
            client.UseSerializer(new JsonNetSerializer());

            // The timeout is truncated to whole milliseconds; for example, 1.2345 s becomes 1234
            // ms.
            client.Timeout = (int)appSettingsService.WebBackendCommunicationTimeout.TotalMilliseconds;

            return client;
        }

        /// <summary>
        /// Retry worker: with WebBackendRetries at 2, attempts run at counts 0, 1 and 2, the last
        /// two after a delay, and a call at count 3 returns default(T) without sending. Only a 401
        /// reply advances the count.
        /// </summary>
        private async Task<T> Execute<T>(IRestRequest request, int retryTime, bool autoAuthenticate = true)
        {
            if (retryTime > appSettingsService.WebBackendRetries)
            {
                return default(T);
            }

            if (retryTime > 0)
            {
                await Task.Delay(appSettingsService.WebBackendCommunicationRetrydelay);
            }

            // Connect runs outside the try, so an exception from its re-authentication reaches the
            // caller.
            IRestClient client = await Connect(autoAuthenticate);
            if (client == null)
            {
                return default(T);
            }

            try
            {
                IRestResponse<T> response = await client.ExecuteTaskAsync<T>(request);

                if (response.IsSuccessful)
                {
                    return response.Data;
                }

                switch (response.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        // Re-authenticates and retries the same request object; if
                        // re-authentication fails, the break leads to the default(T) return.
                        if (!await userService.ReAuthenticateWithServer())
                        {
                            log.LogError("Reauthentication with server failed.");
                            break;
                        }
                        retryTime++;
                        return await Execute<T>(request, retryTime, autoAuthenticate);
                    // Not found is treated as an empty result and, unlike other error codes, isn't
                    // logged.
                    case HttpStatusCode.NotFound:
                        return default(T);
                    default:
                        log.LogError("Communication failed with status '{0}'. {1}", response.StatusCode, response.StatusDescription);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Catches exceptions from sending, from re-authentication after a 401, and any
                // exception that escapes Connect in a nested retry.
                log.LogError(ex, "Communication failed with an unknown communication error.");
            }
            return default(T);
        }

        /// <summary>
        /// Follows the same retry rules as Execute&lt;T&gt; but doesn't deserialize; a successful
        /// reply returns its RawBytes.
        /// </summary>
        private async Task<byte[]> ExecuteData(IRestRequest request, int retryTime, bool autoAuthenticate = true)
        {
            if (retryTime > appSettingsService.WebBackendRetries)
            {
                return null;
            }

            if (retryTime > 0)
            {
                await Task.Delay(appSettingsService.WebBackendCommunicationRetrydelay);
            }

            IRestClient client = await Connect(autoAuthenticate);
            if (client == null)
            {
                return null;
            }

            try
            {
                IRestResponse response = await client.ExecuteTaskAsync(request);

                if (response.IsSuccessful)
                {
                    return response.RawBytes;
                }

                switch (response.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        if (!await userService.ReAuthenticateWithServer())
                        {
                            log.LogError("Reauthentication with server failed.");
                            break;
                        }
                        retryTime++;
                        return await ExecuteData(request, retryTime, autoAuthenticate);
                    case HttpStatusCode.NotFound:
                        return null;
                    default:
                        log.LogError("Communication failed with status '{0}'. {1}", response.StatusCode, response.StatusDescription);
                        break;
                }
            }
            catch (Exception ex)
            {
                log.LogError(ex, "Communication failed with an unknown communication error.");
            }

            return null;
        }

        /// <summary>
        /// Retry worker for requests whose reply body is ignored. A 401 whose re-authentication
        /// fails returns at once, and other failures only leave a log entry, so the caller gets no
        /// sign that the call failed.
        /// </summary>
        public async Task Execute(IRestRequest request, int retryTime, bool autoAuthenticate = true)
        {
            if (retryTime > appSettingsService.WebBackendRetries)
            {
                return;
            }

            if (retryTime > 0)
            {
                await Task.Delay(appSettingsService.WebBackendCommunicationRetrydelay);
            }

            IRestClient client = await Connect(autoAuthenticate);
            if (client == null)
            {
                return;
            }

            try
            {
                IRestResponse response = await client.ExecuteTaskAsync(request);

                if (response.IsSuccessful)
                {
                    return;
                }

                switch (response.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        if (!await userService.ReAuthenticateWithServer())
                        {
                            log.LogError("Reauthentication with server failed.");
                            return;
                        }
                        retryTime++;
                        await Execute(request, retryTime, autoAuthenticate);
                        return;
                    case HttpStatusCode.NotFound:
                        return;
                    default:
                        log.LogError("Communication failed with status '{0}'. {1}", response.StatusCode, response.StatusDescription);
                        break;
                }
            }
            catch (Exception ex)
            {
                log.LogError(ex, "Communication failed with an unknown communication error.");
            }
        }
    }
}
