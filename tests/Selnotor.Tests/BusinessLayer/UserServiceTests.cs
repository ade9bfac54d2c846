/*
 * Tests the user service's login, logout and stored-login restore against the host's account store
 * and sync timer. Users resolves the service and records every StateChanged state and every
 * ResetClient reason in the two lists. Each test therefore calls Users before acting and asserts
 * on those lists afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;
using Selnotor.BusinessLayer.ApplicationMessages;
using Selnotor.DataModels;
using Selnotor.DataModels.Services;
using Xunit;

namespace Selnotor.Tests.BusinessLayer
{
    public sealed class UserServiceTests : AppTest
    {
        private readonly List<UserState> states = new List<UserState>();
        private readonly List<ResetClientReason> resets = new List<ResetClientReason>();
        private MvxSubscriptionToken token;

        private IUserService Users()
        {
            var users = Host.Resolve<IUserService>();
            users.StateChanged += (sender, state) => states.Add(state);
            // The token is kept in a field because MvvmCross messenger subscriptions are held
            // weakly by default and end once their token is collected.
            token = Host.Resolve<IMvxMessenger>().Subscribe<ResetClient>(message => resets.Add(message.Reason));
            return users;
        }

        [Fact]
        public async Task LoginFetchesTheUserAndStartsTheSyncTimerAndLogoutStopsIt()
        {
            var users = Users();

            await users.Login(AppHost.Username, AppHost.Password, AppHost.Domain);

            Assert.True(users.LoggedInAuthenticated);
            Assert.Equal("Max", users.User.Forename);
            Assert.NotNull(Host.Account.RefreshToken);
            Assert.NotNull(Host.SyncTimer);

            await users.Logout();

            Assert.False(users.LoggedIn);
            Assert.Null(Host.Account.RefreshToken);
            Assert.Null(Host.SyncTimer);
            // A direct login reports only LoggedIn, although the service is already authenticated.
            // Logout then adds LoggedOut and a Logout reset.
            Assert.Equal(new[] { UserState.LoggedIn, UserState.LoggedOut }, states);
            Assert.Equal(new[] { ResetClientReason.Login, ResetClientReason.Logout }, resets);
        }

        [Fact]
        public async Task RefusedLoginLeavesTheUserLoggedOut()
        {
            var users = Users();

            await users.Login(AppHost.Username, "wrong", AppHost.Domain);

            Assert.False(users.LoggedIn);
            Assert.Null(Host.Account.RefreshToken);
            // A refused login raises no state change and starts no timer.
            Assert.Empty(states);
            Assert.Null(Host.SyncTimer);
        }

        [Fact]
        public async Task ExpiredRefreshTokenIsNotUsed()
        {
            Host.Account.Save("token", AppHost.Username, AppHost.Domain);
            // A last refresh 31 days back makes the stored token unusable: both restore and
            // reauthentication return false and raise no state.
            Host.Account.LastRefresh = DateTime.UtcNow.AddDays(-31);
            var users = Users();

            Assert.False(users.TryLogin());
            Assert.False(await users.ReAuthenticateWithServer());
            Assert.Empty(states);
        }

        [Fact]
        public async Task StoredLoginIsRestoredAndThenAuthenticatedWithTheServer()
        {
            // Gets a valid refresh token from the OAuth2 service directly, so no state or reset is
            // recorded before Users subscribes.
            var login = (UserAuthentication)await Host.Resolve<IOAuth2Service>().Login(AppHost.Username, AppHost.Password, AppHost.Domain);
            Host.Account.Save(login.RefreshToken, AppHost.Username, AppHost.Domain);
            var users = Users();

            // A restored login is not yet verified; the app reauthenticates it at once.
            Assert.True(users.TryLogin());
            Assert.NotNull(Host.SyncTimer);
            // Waits for the second state, which is raised by the reauthentication that follows the
            // restore.
            await AppHost.Until(() => states.Count == 2);

            Assert.True(users.LoggedInAuthenticated);
            // The app reauthenticates from its own LoggedIn handler, so which of the two states
            // reaches a later handler first is not fixed.
            Assert.Equal(new[] { UserState.LoggedIn, UserState.LoggedInAndAuthenticated }, states.OrderBy(state => state == UserState.LoggedInAndAuthenticated));
            // The restore sends one Login reset, and the reauthentication sends none.
            Assert.Equal(new[] { ResetClientReason.Login }, resets);
        }
    }
}
