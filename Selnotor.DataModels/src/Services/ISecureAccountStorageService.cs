/*
 * Declares account storage that exposes a refresh token, username, domain, last refresh time and
 * user record, with one Save overload for the credentials, another for the user, and Remove.
 */
using System;
using Selnotor.DataModels.Models;

namespace Selnotor.DataModels.Services
{
    public interface ISecureAccountStorageService
    {
        string RefreshToken { get; }
        string Username { get; }
        string Domain { get; }
        DateTime LastRefresh { get; }
        UserInformation User { get; }

        void Save(string refreshToken, string username, string domain);
        void Save(UserInformation user);
        void Remove();
    }
}
