/*
 * Login result data: access and refresh tokens, token type, access expiry with offset, and the
 * username and server it belongs to.
 */
using System;
using Selnotor.DataModels.Contexts;
using Selnotor.DataModels.Models;

namespace Selnotor.DataModels
{
    public sealed class UserAuthentication : IAuthenticationResult
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public string AccessTokenType { get; set; }
        public DateTimeOffset AccessTokenExpiresAt { get; set; }
        public string Username { get; set; }
        public string Server { get; set; }
    }
}
