namespace Selnotor.DataModels
{
    /// <summary>
    /// Outcome of a login or token refresh: UserAuthentication or InvalidAuthentication.
    /// </summary>
    public interface IAuthenticationResult
    {
    }
}
