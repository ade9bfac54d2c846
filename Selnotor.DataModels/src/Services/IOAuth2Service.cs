/*
 * Logs in, or refreshes a token, for a domain; results can be UserAuthentication or
 * InvalidAuthentication.
 */
using System.Threading.Tasks;

namespace Selnotor.DataModels.Services
{
    public interface IOAuth2Service
    {
        Task<IAuthenticationResult> Login(string username, string password, string domain);

        Task<IAuthenticationResult> ForceTokenRefresh(string refreshToken, string domain);
    }
}
