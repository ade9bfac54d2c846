namespace Selnotor.WebBackend.RestMessages
{
    /// <summary>
    /// Answer of the /token endpoint to a refresh token grant; the same fields as to a password
    /// grant.
    /// </summary>
    internal sealed class OAuth2RefreshTokenResponse : OAuth2TokenResponse
    {
    }
}
