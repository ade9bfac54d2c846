/*
 * Realm-persisted record of one time entry, linked to its job, cost centre, sub cost centre, entry
 * type and attached images, with sync timestamps and a deleted flag. Identity rests on the string
 * Id primary key: ToString prints it, GetHashCode hashes it, and Equals needs it to match on top
 * of the base RealmObject comparison. Unlike TimeEntryTypeCache, this model implements
 * IDeletableCacheModel.
 */
using System;
using System.Collections.Generic;
using PropertyChanged;
using Realms;

namespace Selnotor.DataCache.RealmIO.Models
{
    /// <summary>
    /// Preserve on all members stops linking from stripping the persisted properties.
    /// </summary>
    [Preserve(AllMembers = true)]
    internal sealed class TimeEntryCache : RealmObject, IDeletableCacheModel
    {
        [DoNotNotify]
        [Preserve]
        public string Comment { get; set; }

        [DoNotNotify]
        [Preserve]
        public JobCache Job { get; set; }

        [DoNotNotify]
        [Preserve]
        public DateTimeOffset StartTime { get; set; }

        [DoNotNotify]
        [Preserve]
        public DateTimeOffset EndTime { get; set; }

        [DoNotNotify]
        [Preserve]
        public double Duration { get; set; }

        [DoNotNotify]
        [Preserve]
        public double Breaks { get; set; }

        [DoNotNotify]
        [Preserve]
        public bool UseOptionalBreaks { get; set; }

        [DoNotNotify]
        [Preserve]
        public bool IsLocked { get; set; }

        [DoNotNotify]
        [Preserve]
        public CostcenterCache Costcenter { get; set; }

        [DoNotNotify]
        [Preserve]
        public SubCostcenterCache SubCostcenter { get; set; }

        [DoNotNotify]
        [Preserve]
        public TimeEntryTypeCache Type { get; set; }

        /// <summary>
        /// The property has only a getter, so callers change the attached images by editing this
        /// list and cannot swap in a new one.
        /// </summary>
        [Preserve]
        public IList<FileInformationCache> Images { get; }


        /// <summary>
        /// As the primary key, Id allows at most one TimeEntryCache per value in a realm.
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

        [DoNotNotify]
        [Preserve]
        public bool Deleted { get; set; }

        public override string ToString() => $"{GetType().Name} ({Id})";
        /// <summary>
        /// Two checks must both pass: the base RealmObject comparison, and an ordinal,
        /// case-sensitive string match of Id.
        /// </summary>
        private bool Equals(TimeEntryCache other) => base.Equals(other) && string.Equals(Id, other.Id);
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // The class is sealed, so this type test matches only TimeEntryCache instances.
            return obj is TimeEntryCache && Equals((TimeEntryCache) obj);
        }
        /// <summary>
        /// Only Id is hashed, so objects that are equal also hash alike; a null Id hashes to 0.
        /// </summary>
        public override int GetHashCode() => Id?.GetHashCode() ?? 0;
    }
}
