/*
 * Realm-stored record for one working time. It holds a day string, its clock-in/out entries and
 * sync timestamps, keyed by a string Id. Two objects are equal only when the base RealmObject
 * comparison holds and their Ids match, while hashing uses the Id alone.
 */
using PropertyChanged;
using Realms;
using System;
using System.Collections.Generic;
using Selnotor.DataCache.RealmIO.Models;

namespace Selnotor.DataCache.RealmIO.Models
{
    [Preserve(AllMembers = true)]
    internal sealed class WorkingTimeCache : RealmObject, ICacheModel, IIdModel
    {
        [DoNotNotify, Preserve]
        public string Day { get; set; }

        [Preserve]
        public IList<ClockInOutCache> ClockInOuts { get; }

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

        private bool Equals(WorkingTimeCache other)
        {
            return base.Equals(other) && string.Equals(Id, other.Id);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Only another WorkingTimeCache can compare equal, and the private overload then also
            // requires base equality and a matching Id.
            return obj is WorkingTimeCache && Equals((WorkingTimeCache) obj);
        }

        public override int GetHashCode()
        {
            // A null Id hashes to 0 instead of throwing.
            if (Id is null) return 0;
            return Id.GetHashCode();
        }
    }
}
