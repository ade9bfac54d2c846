/*
 * Holds the fields of a password-grant token request, with grant_type fixed at "password" and
 * response_type fixed at "token". The JSON names match the form field names that OAuth2Service
 * sends.
 */
using Newtonsoft.Json;

namespace Selnotor.WebBackend.RestMessages
{
    internal sealed class OAuth2TokenRequest
    {
        [JsonProperty("grant_type")]
        public string GrantType => "password";

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("client_id")]
        public string ClientId { get; set; }

        [JsonProperty("response_type")]
        public string ResponseType => "token";
    }
}
