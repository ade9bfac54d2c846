/*
 * Adds a bearer Authorization header built from the user's current access token, which is read at
 * send time. AddOrUpdate replaces any earlier value, so a request that is executed again doesn't
 * carry two headers.
 */
using RestSharp;
using RestSharp.Authenticators;
using Selnotor.DataModels.Services;

namespace Selnotor.WebBackend.Utils
{
    internal sealed class SelnotorRequestHeaderAuthenticator : IAuthenticator
    {
        private readonly IUserService userService;

        public SelnotorRequestHeaderAuthenticator(IUserService userService)
        {
            this.userService = userService;
        }

        public void Authenticate(IRestClient client, IRestRequest request)
        {
            request.AddOrUpdateParameter("Authorization", "Bearer " + userService.UserAuthentication.AccessToken, ParameterType.HttpHeader);
        }
    }
}
