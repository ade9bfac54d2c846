/*
 * Realm-stored model that groups working times under a description, with an optional archive
 * timestamp and sync timestamps, keyed by a string Id. Equality requires both the RealmObject
 * comparison and an equal Id, while hashing uses the Id alone, so objects that are equal under
 * this rule share a hash.
 */
using PropertyChanged;
using Realms;
using System;
using System.Collections.Generic;

namespace Selnotor.DataCache.RealmIO.Models
{
    [Preserve(AllMembers = true)]
    internal sealed class WorkingTimeModelCache : RealmObject, ICacheModel, IIdModel
    {
        [DoNotNotify, Preserve]
        public string Description { get; set; }

        [DoNotNotify, Preserve]
        public DateTimeOffset? ArchivedOn { get; set; }

        /// <summary>
        /// This list is getter-only, as Realm requires for list relations, so working times are
        /// added to it or removed from it in place. Each element carries its own list of
        /// clock-in/out entries.
        /// </summary>
        [Preserve]
        public IList<WorkingTimeCache> WorkingTimes { get; }

        [PrimaryKey, DoNotNotify]
        [Preserve]
        public string Id { get; set; }

        [DoNotNotify]
        [Preserve]
        public DateTimeOffset LastModified { get; set; }

        [DoNotNotify]
        [Preserve]
        public DateTimeOffset? LastSynchronized { get; set; }

        public override string ToString()
        {
            return GetType().Name + " (" + Id + ")";
        }

        private bool Equals(WorkingTimeModelCache other)
        {
            return base.Equals(other) && string.Equals(Id, other.Id);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Objects of any other type, including WorkingTimeCache, never compare equal to this
            // model, even when their Ids match.
            return obj is WorkingTimeModelCache && Equals((WorkingTimeModelCache) obj);
        }

        public override int GetHashCode()
        {
            // A null Id hashes to 0 rather than throwing, so an object whose key is not yet set
            // can still be placed in a hash-based collection.
            if (Id is null) return 0;
            return Id.GetHashCode();
        }
    }
}
