using Newtonsoft.Json;

namespace Selnotor.WebBackend.RestMessages
{
    /// <summary>
    /// Refresh token grant message; GrantType is fixed by its getter and cannot be set.
    /// </summary>
    internal sealed class OAuth2RefreshTokenRequest
    {
        [JsonProperty("grant_type")]
        public string GrantType => "refresh_token";

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("client_id")]
        public string ClientId { get; set; }
    }
}
