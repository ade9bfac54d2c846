/*
 * Declares login state and actions: two flags give the status, and StateChanged passes a
 * UserState.
 */
using System;
using System.Threading.Tasks;
using Selnotor.DataModels.Models;

namespace Selnotor.DataModels.Services
{
    public interface IUserService
    {
        bool LoggedIn { get; }
        bool LoggedInAuthenticated { get; }
        UserInformation User { get; }
        UserAuthentication UserAuthentication { get; }

        event EventHandler<UserState> StateChanged;

        /// <summary>
        /// TryLogin is the only synchronous login call, while Login, Logout and
        /// ReAuthenticateWithServer return tasks.
        /// </summary>
        bool TryLogin();
        Task<bool> ReAuthenticateWithServer();
        Task Login(String username, String password, String domain);
        Task Logout();
    }
}
