/*
 * Realm-persisted record of a user's display name and numeric user type, with sync timestamps.
 * Unlike the other cache models here, it implements no cache-model interface. It is keyed by
 * Username rather than an Id, and Username drives ToString, Equals and GetHashCode.
 */
using System;
using PropertyChanged;
using Realms;
using Selnotor.DataCache.RealmIO.Models;

namespace Selnotor.DataCache.RealmIO.Models
{
    [Preserve(AllMembers = true)]
    internal sealed class UserInfoCache : RealmObject
    {
        [DoNotNotify]
        [Preserve]
        public string DisplayName { get; set; }

        [DoNotNotify]
        [Preserve]
        public int UserType { get; set; }


        /// <summary>
        /// Username serves as the primary key, so each user name maps to at most one record.
        /// </summary>
        [PrimaryKey]
        [DoNotNotify]
        [Preserve]
        public string Username { get; set; }

        [DoNotNotify]
        [Preserve]
        public DateTimeOffset LastModified { get; set; }

        [DoNotNotify]
        [Preserve]
        public DateTimeOffset? LastSynchronized { get; set; }

        public override string ToString() => $"{GetType().Name} ({Username})";
        private bool Equals(UserInfoCache other) => base.Equals(other) && string.Equals(Username, other.Username);
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            return obj is UserInfoCache && Equals((UserInfoCache) obj);
        }
        /// <summary>
        /// Only Username is hashed, matching Equals; a null Username hashes to 0.
        /// </summary>
        public override int GetHashCode() => Username?.GetHashCode() ?? 0;
    }
}
