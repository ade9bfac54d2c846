/*
 * Lists login states, including Unknown, with LoggedIn as the default value 0.
 */
namespace Selnotor.DataModels.Services
{
    public enum UserState
    {
        LoggedIn,
        LoggedInAndAuthenticated,
        LoggedOut,
        Unknown
    }
}
