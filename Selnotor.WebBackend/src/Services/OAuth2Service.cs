/*
 * Obtains OAuth2 tokens from the "/token" endpoint of a backend whose root comes from formatting
 * WebBackendRoot with the domain, using either a username and password or a refresh token. Both
 * paths post form-encoded fields with client id "Selnotor.Client" on a fresh client with the login
 * timeout. On success they map the reply to a UserAuthentication whose Server is that root. Login
 * returns null on any failure. ForceTokenRefresh returns InvalidAuthentication when the server
 * answers 400, 401 or 403, and null when the server can't be reached or fails in another way,
 * which keeps a refused token apart from an outage.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using RestSharp;
using RestSharp.Serialization;
using Selnotor.DataModels;
using Selnotor.DataModels.Services;
using Selnotor.WebBackend.RestMessages;
using Selnotor.WebBackend.Utils;

namespace Selnotor.WebBackend.Services
{
    internal sealed class OAuth2Service : IOAuth2Service
    {
        private readonly IAppSettingsService appSettingsService;
        private readonly ILogger log;

        public OAuth2Service(ILoggerFactory logProvider, IAppSettingsService appSettingsService)
        {
            this.log = logProvider.CreateLogger<OAuth2Service>();
            this.appSettingsService = appSettingsService;
        }

        public async Task<IAuthenticationResult> Login(string username, string password, string domain)
        {
            // The domain fills the {0} placeholder of WebBackendRoot. This runs before the try, so
            // a malformed format string throws FormatException to the caller.
            string backendRoot = string.Format(appSettingsService.WebBackendRoot, domain);
            log.LogInformation("Login with username '{0}' at '{1}'.", username, backendRoot);
            try
            {
                var client = new RestClient(backendRoot);
                client.Timeout = (int)appSettingsService.WebBackendLoginTimeout.TotalMilliseconds;

                // The message object only supplies the values and the fixed grant and response
                // types; the names that are sent come from the anonymous object below.
                OAuth2TokenRequest msg = new OAuth2TokenRequest
                                         {
                                                 Username = username,
                                                 Password = password,
                                                 ClientId = "Selnotor.Client"
                                         };

                // AddObject turns each property of the anonymous object into a parameter of the
                // same name. The form content type places these in the POST body as grant_type,
                // username, password, client_id and response_type.
                var request = RequestHelper.CreatePostRequestXForm("/token", new
                                                                             {
                                                                                     grant_type = msg.GrantType,
                                                                                     username = msg.Username,
                                                                                     password = msg.Password,
                                                                                     client_id = msg.ClientId,
                                                                                     response_type = msg.ResponseType
                                                                             });

                IRestResponse<OAuth2TokenResponse> response = await client.ExecuteTaskAsync<OAuth2TokenResponse>(request);
                if (response.IsSuccessful)
                {
                    // Expiry is counted from when the reply is read: an ExpiresIn of 3600 read at
                    // 10:00 UTC gives 11:00 UTC.
                    return new UserAuthentication
                           {
                                   RefreshToken = response.Data.RefreshToken,
                                   AccessTokenExpiresAt = DateTimeOffset.UtcNow.AddSeconds(response.Data.ExpiresIn),
                                   AccessToken = response.Data.AccessToken,
                                   AccessTokenType = response.Data.TokenType,
                                   Username = response.Data.UserName,
								   Server = backendRoot
                           };
                }

                // Any unsuccessful status, including a refused password, ends in null, the same
                // result as a transport error.
                log.LogWarning("Login failed with status '{0}'. {1}", response.StatusCode, response.StatusDescription);
            }
            catch (Exception ex)
            {
                log.LogError(ex, "Login failed with an unknown communication error.");
            }
            return null;
        }

        public async Task<IAuthenticationResult> ForceTokenRefresh(string refreshToken, string domain)
        {
            string backendRoot = string.Format(appSettingsService.WebBackendRoot, domain);
            log.LogInformation("Refreshing login token at: {0}", backendRoot);
            try
            {
                var client = new RestClient(backendRoot);
                client.Timeout = (int)appSettingsService.WebBackendLoginTimeout.TotalMilliseconds;
                // Unlike Login, the refresh client deserializes replies with Json.NET.
                client.UseSerializer(new JsonNetSerializer());
                OAuth2RefreshTokenRequest msg = new OAuth2RefreshTokenRequest
                                                {
                                                        RefreshToken = refreshToken,
                                                        ClientId = "Selnotor.Client"
                                                };

                // Sends refresh_token, the grant type taken from OAuth2RefreshTokenRequest, and
                // client_id; no response_type is sent for a refresh.
                var request = RequestHelper.CreatePostRequestXForm("/token", new
                                                                             {
                                                                                     refresh_token = msg.RefreshToken,
                                                                                     grant_type = msg.GrantType,
                                                                                     client_id = msg.ClientId
                                                                             });

                IRestResponse<OAuth2RefreshTokenResponse> response = await client.ExecuteTaskAsync<OAuth2RefreshTokenResponse>(request);
                if (response.IsSuccessful)
                {
                    // Only logs whether the server rotated the refresh token. Either way, the
                    // result carries the token from the reply, so callers store that one. A null
                    // refreshToken throws here and is caught below, which gives null.
                    if (refreshToken.Equals(response.Data.RefreshToken))
                    {
                        log.LogDebug("Token Refresh resulted in same RefreshToken.");
                    }
                    else
                    {
                        log.LogDebug("Token Refresh resulted in a new RefreshToken.");
                    }

                    // Mapped the same way as in Login, with expiry counted from the current UTC
                    // time.
                    return new UserAuthentication
                           {
                                   RefreshToken = response.Data.RefreshToken,
                                   AccessTokenExpiresAt = DateTimeOffset.UtcNow.AddSeconds(response.Data.ExpiresIn),
                                   AccessToken = response.Data.AccessToken,
                                   AccessTokenType = response.Data.TokenType,
                                   Username = response.Data.UserName,
								   Server = backendRoot
                           };
                }

                // Statuses other than 400, 401 and 403, such as 404 or 500, fall through to the
                // null return.
                log.LogWarning("Token refresh @ {0} ({1}) failed with status '{2}'. {3}", backendRoot, domain, response.StatusCode, response.StatusDescription);
                // RestSharp returns an error status instead of throwing, so a refused refresh token
                // is told apart here as well.
                if (response.StatusCode == HttpStatusCode.BadRequest ||
                    response.StatusCode == HttpStatusCode.Unauthorized ||
                    response.StatusCode == HttpStatusCode.Forbidden)
                {
                    return new InvalidAuthentication();
                }
            }
            catch (WebException exception)
            {
                // in case the WebException has a  response the server was contacted
                // depending on the http status code that is returned the UserAuthentication will be valid or invalid
                if (exception.Response is HttpWebResponse response)
                {
                    // The listed codes, which include enum aliases such as Ambiguous for 300 and
                    // Moved for 301, fall through to the connection-status check; 400, 401 and 403
                    // return InvalidAuthentication.
                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.Continue:
                        case HttpStatusCode.SwitchingProtocols:
                        case HttpStatusCode.OK:
                        case HttpStatusCode.Created:
                        case HttpStatusCode.Accepted:
                        case HttpStatusCode.NonAuthoritativeInformation:
                        case HttpStatusCode.NoContent:
                        case HttpStatusCode.ResetContent:
                        case HttpStatusCode.PartialContent:
                        case HttpStatusCode.Ambiguous:
                        case HttpStatusCode.Moved:
                        case HttpStatusCode.Found:
                        case HttpStatusCode.RedirectMethod:
                        case HttpStatusCode.NotModified:
                        case HttpStatusCode.UseProxy:
                        case HttpStatusCode.Unused:
                        case HttpStatusCode.RedirectKeepVerb:
                        case HttpStatusCode.PaymentRequired:
                        case HttpStatusCode.NotFound:
                        case HttpStatusCode.MethodNotAllowed:
                        case HttpStatusCode.NotAcceptable:
                        case HttpStatusCode.ProxyAuthenticationRequired:
                        case HttpStatusCode.RequestTimeout:
                        case HttpStatusCode.Conflict:
                        case HttpStatusCode.Gone:
                        case HttpStatusCode.LengthRequired:
                        case HttpStatusCode.PreconditionFailed:
                        case HttpStatusCode.RequestEntityTooLarge:
                        case HttpStatusCode.RequestUriTooLong:
                        case HttpStatusCode.UnsupportedMediaType:
                        case HttpStatusCode.RequestedRangeNotSatisfiable:
                        case HttpStatusCode.ExpectationFailed:
                        case HttpStatusCode.InternalServerError:
                        case HttpStatusCode.NotImplemented:
                        case HttpStatusCode.BadGateway:
                        case HttpStatusCode.ServiceUnavailable:
                        case HttpStatusCode.GatewayTimeout:
                        case HttpStatusCode.HttpVersionNotSupported:
                            break;
                        case HttpStatusCode.BadRequest:
                        case HttpStatusCode.Forbidden:
                        case HttpStatusCode.Unauthorized:
                            return new InvalidAuthentication();
                        default:
                            // Any HttpStatusCode value that isn't listed throws
                            // ArgumentOutOfRangeException. Because it is thrown inside a catch
                            // block, the catch below doesn't handle it, and it leaves the method.
                            throw new ArgumentOutOfRangeException();
                    }
                }

                // Only ConnectFailure and SendFailure get the extra no-connection log; every other
                // status, including Timeout, adds nothing before the common log line.
                switch (exception.Status)
                {
                    case WebExceptionStatus.ConnectFailure:
                    case WebExceptionStatus.SendFailure:
                        log.LogError(exception, "Token refresh failed. No connection to server.");

                        break;
                    case WebExceptionStatus.Success:
                    case WebExceptionStatus.NameResolutionFailure:
                    case WebExceptionStatus.ReceiveFailure:
                    case WebExceptionStatus.PipelineFailure:
                    case WebExceptionStatus.RequestCanceled:
                    case WebExceptionStatus.Pending:
                    case WebExceptionStatus.Timeout:
                    case WebExceptionStatus.ProxyNameResolutionFailure:
                    case WebExceptionStatus.UnknownError:
                    case WebExceptionStatus.MessageLengthLimitExceeded:
                    default:
                        break;
                }

                // Logged for every WebException that reaches this point, so connection failures
                // are logged twice; the method then returns null.
                log.LogError(exception, "Token refresh failed with an unknown communication error.");
            }
            catch (Exception ex)
            {
                // Other exceptions, such as one caused by a null reply body, also end in null.
                log.LogError(ex, "Token refresh failed with an unknown communication error.");
            }
            return null;
        }
    }
}
