using Newtonsoft.Json;

namespace Selnotor.WebBackend.RestMessages
{
    /// <summary>
    /// Answer of the /token endpoint to a password grant; JsonProperty names match the OAuth2
    /// response field names.
    /// </summary>
    internal class OAuth2TokenResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        /// <summary>
        /// Lifetime of the access token in seconds.
        /// </summary>
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("userName")]
        public string UserName { get; set; }
    }
}
