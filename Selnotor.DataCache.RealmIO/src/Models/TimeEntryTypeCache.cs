/*
 * Realm-persisted lookup record for a time entry type: whether it is productive, whether it
 * requires an image, its description, and sync timestamps. TimeEntryCache.Type points at one of
 * these records. Equality, hashing and ToString all key on the Id primary key, following the same
 * pattern as TimeEntryCache.
 */
using System;
using PropertyChanged;
using Realms;
using Selnotor.DataCache.RealmIO.Models;

namespace Selnotor.DataCache.RealmIO.Models
{
    [Preserve(AllMembers = true)]
    internal sealed class TimeEntryTypeCache : RealmObject, ICacheModel
    {
        [DoNotNotify]
        [Preserve]
        public bool IsProductive { get; set; }

        [DoNotNotify]
        [Preserve]
        public bool RequiresImage { get; set; }

        [DoNotNotify]
        [Preserve]
        public string Description { get; set; }


        /// <summary>
        /// As the primary key, Id keeps each type unique within the realm.
        /// </summary>
        [PrimaryKey]
        [DoNotNotify]
        [Preserve]
        public string Id { get; set; }

        [DoNotNotify]
        [Preserve]
        public DateTimeOffset LastModified { get; set; }

        [DoNotNotify]
        [Preserve]
        public DateTimeOffset? LastSynchronized { get; set; }

        public override string ToString() => $"{GetType().Name} ({Id})";
        private bool Equals(TimeEntryTypeCache other) => base.Equals(other) && string.Equals(Id, other.Id);
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            return obj is TimeEntryTypeCache && Equals((TimeEntryTypeCache) obj);
        }
        /// <summary>
        /// Only Id is hashed, matching Equals; a null Id hashes to 0.
        /// </summary>
        public override int GetHashCode() => Id?.GetHashCode() ?? 0;
    }
}
