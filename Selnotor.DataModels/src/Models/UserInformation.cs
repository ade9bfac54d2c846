/*
 * Profile of the signed-in user, with a shared placeholder for no login and a factory for a
 * minimal profile. Two profiles are equal when usernames match exactly and servers match ignoring
 * case.
 */
using System;
using System.Runtime.CompilerServices;

namespace Selnotor.DataModels.Models
{
    public sealed class UserInformation
    {
        /// <summary>
        /// One shared instance; setting its properties changes it for every holder.
        /// </summary>
        public static readonly UserInformation NotLoggedIn = new UserInformation
        {
            Forename = "Not",
            Surename = "Logged In",
            Username = "unknown",
            EMail = "unknown",
            UserType = UserType.Unknown,
            AvatarUrl = null,
            OnServer = string.Empty
        };

        public UserType UserType { get; set; }

        public string Forename { get; set; }

        public string Surename { get; set; }

        public string EMail { get; set; }

        public string Username { get; set; }

        public string AvatarUrl { get; set; }
        public string OnServer { get; set; }

        /// <summary>
        /// The username fills both Username and Surename. Forename is empty, EMail and AvatarUrl
        /// are null, and the server defaults to empty.
        /// </summary>
        public static UserInformation DefaultEmpty(string username, string server = "")
        {
            return new UserInformation
            {
                Forename = string.Empty,
                Surename = username,
                Username = username,
                EMail = null,
                UserType = UserType.Unknown,
                AvatarUrl = null,
                OnServer = server
            };
        }

        #region Equality members

        private bool Equals(UserInformation other)
        {
            // Example: bob on Host equals bob on host, but Bob on host does not; other fields are
            // ignored.
            return string.Equals(Username, other.Username) && string.Equals(OnServer, other.OnServer, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is UserInformation && Equals((UserInformation)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Lowercasing OnServer keeps hashes equal for servers that differ only in case;
                // unchecked lets the multiply by 397 wrap instead of throwing.
                return ((Username != null ? Username.GetHashCode() : 0) * 397) ^ (OnServer != null ? OnServer.ToLower().GetHashCode() : 0);
            }
        }

        #endregion
    }

    public enum UserType
    {
        Unknown = 0,
        Normal = 1,
        CompanyAdmin = 100,
        Admin = 1000
    }
}
