/*
 * Authentication result with no data; only its type sets it apart from UserAuthentication.
 */
namespace Selnotor.DataModels
{
    public sealed class InvalidAuthentication : IAuthenticationResult
    {
    }
}
