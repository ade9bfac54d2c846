/*
 * Keeps track of the signed-in user and their server authentication, backed by secure account
 * storage, an OAuth2 service and a user-information repository. User holds the NotLoggedIn
 * sentinel when signed out, and UserAuthentication is null until the server accepts a login or
 * token refresh. TryLogin restores a stored user offline, while ReAuthenticateWithServer and Login
 * get tokens from the server, save the refresh token and then fetch user details. Logout removes
 * the stored account and resets all state. Each state change goes through OnStateChanged, which
 * uses lastState to suppress repeats.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Selnotor.DataModels;
using Selnotor.DataModels.Contexts;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;
using Selnotor.WebBackend;

namespace Selnotor.BusinessLayer.Services
{
    public sealed class UserService : IUserService
    {
        private readonly IAppSettingsService appSettingsService;
        private readonly ILogger log;
        private readonly IOAuth2Service oAuth2Service;

        private readonly ISecureAccountStorageService secureAccountStorageService;
        private readonly IUserInformationRepository userInformationRepository;
        private UserState lastState;

        public UserService(ILoggerFactory logProvider,
                           IOAuth2Service oAuth2Service, ISecureAccountStorageService secureAccountStorageService,
                           IUserInformationRepository userInformationRepository,
                           IAppSettingsService appSettingsService)
        {
            log = logProvider.CreateLogger<UserService>();

            this.oAuth2Service = oAuth2Service;
            this.secureAccountStorageService = secureAccountStorageService;
            this.userInformationRepository = userInformationRepository;
            this.appSettingsService = appSettingsService;

            // Starts every instance with the NotLoggedIn user, no authentication and Unknown
            // state.
            ClearData();
        }

        public event EventHandler<UserState> StateChanged;

        public bool LoggedIn
        {
            // A user counts as logged in when User is neither null nor the NotLoggedIn sentinel;
            // the authenticated variant also needs a server authentication.
            get { return (User != null && !Equals(User, UserInformation.NotLoggedIn)); }
        }

        public bool LoggedInAuthenticated
        {
            get { return (LoggedIn && (UserAuthentication != null)); }
        }

        public UserInformation User { get; private set; }
        public UserAuthentication UserAuthentication { get; private set; }

        /// <summary>
        /// With a usable refresh token, the stored user is restored without contacting the server,
        /// and the state is reported as LoggedIn. LoggedIn becomes true, but
        /// LoggedInAuthenticated stays false until ReAuthenticateWithServer succeeds.
        /// </summary>
        public bool TryLogin()
        {
            if(IsRefreshTokenInvalid())
            {
                // An expired or missing refresh token leaves state untouched, so a user signed in
                // earlier in this session still reports true.
                return LoggedIn;
            }

            // Without a stored user, a placeholder is made from the stored username with an empty
            // server.
            User = secureAccountStorageService.User ??
                   UserInformation.DefaultEmpty(secureAccountStorageService.Username, "");

            OnStateChanged(UserState.LoggedIn);

            return LoggedIn;
        }

        public async Task<bool> ReAuthenticateWithServer()
        {
            if(IsRefreshTokenInvalid())
            {
                return false;
            }

            var authenticationResult = await oAuth2Service.ForceTokenRefresh(secureAccountStorageService.RefreshToken,
                                                                             secureAccountStorageService.Domain);

            // Any result other than a UserAuthentication becomes null here, and the branches below
            // handle it.
            UserAuthentication = authenticationResult as UserAuthentication;
            if(UserAuthentication != null)
            {
                // A user restored by TryLogin is kept; only the sentinel or null is replaced by a
                // placeholder.
                if(User == null || Equals(User, UserInformation.NotLoggedIn))
                {
                    User = UserInformation.DefaultEmpty(secureAccountStorageService.Username, UserAuthentication.Server);
                }

                // The new refresh token is saved, and the stored domain is kept.
                secureAccountStorageService.Save(UserAuthentication.RefreshToken, UserAuthentication.Username, secureAccountStorageService.Domain);

                OnStateChanged(UserState.LoggedInAndAuthenticated);

                // The LoggedInAndAuthenticated state is raised before the user details are fetched.
                // A failed fetch is only logged and still leaves the user signed in.
                await UpdateUserFromServer();
                return true;
            }

            // An InvalidAuthentication result logs the user out and removes the stored token. Any
            // other failure keeps the offline LoggedIn state and the stored account.
            if(authenticationResult is InvalidAuthentication)
            {
                await Logout();
            }
            else
            {
                OnStateChanged(UserState.LoggedIn);
            }
            return false;
        }
        public async Task Login(string username, string password, string domain)
        {
            // An existing session is fully logged out first, which removes the stored account. The
            // user placeholder below takes the username of this login.
            if(LoggedIn)
            {
                await Logout();
            }

            log.LogInformation("Login with username '{0}'.", username);

            // On failure, UserAuthentication becomes null, no event is raised and the caller gets
            // no result.
            var authenticationResult = await oAuth2Service.Login(username, password, domain);

            UserAuthentication = authenticationResult as UserAuthentication;
            if(UserAuthentication != null)
            {
                User = UserInformation.DefaultEmpty(UserAuthentication.Username, UserAuthentication.Server);

                secureAccountStorageService.Save(UserAuthentication.RefreshToken, UserAuthentication.Username, domain);

                // Login reports LoggedIn even though UserAuthentication is now set.
                OnStateChanged(UserState.LoggedIn);

                await UpdateUserFromServer();
            }
        }

        public async Task Logout()
        {
            secureAccountStorageService.Remove();

            ClearData();

            OnStateChanged(UserState.LoggedOut);
        }

        private async Task UpdateUserFromServer()
        {
            try
            {
                // A null result keeps the placeholder user; a returned user replaces it and is
                // also saved to secure storage.
                var user = await userInformationRepository.Get();
                if(user != null)
                {
                    User = user;
                    secureAccountStorageService.Save(User);
                }
            }
            catch(Exception ex)
            {
                // Not Critical...
                log.LogError(ex, "Couldn't get User details.");
            }
        }

        private bool IsRefreshTokenInvalid()
        {
            // With an expiration of 30 days, a LastRefresh 31 days ago makes the token invalid,
            // and one 29 days ago keeps it valid.
            var result = string.IsNullOrEmpty(secureAccountStorageService.RefreshToken)
                         || (secureAccountStorageService.LastRefresh <
                             DateTime.UtcNow.Subtract(appSettingsService.UserRefreshTokenExpiration));

            log.LogInformation("Refresh-Token Valid: {0}", !result);

            return result;
        }

        private void ClearData()
        {
            UserAuthentication = null;
            User = UserInformation.NotLoggedIn;

            lastState = UserState.Unknown;
        }

        /// <summary>
        /// Repeated identical states are suppressed, so subscribers see only transitions. ClearData
        /// resets this, which allows LoggedOut to fire again after a new login.
        /// </summary>
        private void OnStateChanged(UserState state)
        {
            if(lastState == state)
            {
                return;
            }

            lastState = state;

            StateChanged?.Invoke(this, state);
        }
    }
}
