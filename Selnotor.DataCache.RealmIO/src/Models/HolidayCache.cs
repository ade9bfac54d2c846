/*
 * Stores one holiday rule as a Realm object keyed by its string Id. The rule is a calculation-mode
 * number, a month and a day, day and hour offsets, and a description, all kept as plain values
 * with no checks here. Equality needs both the base equality and a matching Id, and the hash uses
 * only Id, so equal objects always hash alike.
 */
using System;
using System.ComponentModel;
using JetBrains.Annotations;
using PropertyChanged;
using Realms;

namespace Selnotor.DataCache.RealmIO.Models
{
    [UsedImplicitly]
    [Preserve(AllMembers = true)]
    internal sealed class HolidayCache : RealmObject, ICacheModel
    {
        [DoNotNotify]
        public int DateOfYearCalcMode { get; set; }

        [DoNotNotify]
        public int Month { get; set; }

        [DoNotNotify]
        public int Day { get; set; }

        [DoNotNotify]
        public int OffsetDays { get; set; }

        [DoNotNotify]
        public int OffsetHours { get; set; }

        [DoNotNotify]
        public string Description { get; set; }

        [DoNotNotify]
        [PrimaryKey]
        public string Id { get; set; }

        [DoNotNotify]
        public DateTimeOffset LastModified { get; set; }

        [DoNotNotify]
        public DateTimeOffset? LastSynchronized { get; set; }

        public override string ToString()
        {
            return $"{GetType().Name} ({Id})";
        }

        private bool Equals(HolidayCache other)
        {
            return base.Equals(other) && string.Equals(Id, other.Id);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An object of any other type compares unequal, because the type test runs before the
            // cast.
            return obj is HolidayCache && Equals((HolidayCache) obj);
        }

        public override int GetHashCode()
        {
            // A null Id hashes to 0.
            return Id?.GetHashCode() ?? 0;
        }
    }
}
