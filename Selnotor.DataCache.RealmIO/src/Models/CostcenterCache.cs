/*
 * Stores a cost center as a Realm object keyed by its string Id, with an optional archive
 * timestamp and a Realm-managed list of sub cost centers. CompanyCache keeps these in its
 * Costcenters list. Equality needs both the base equality and a matching Id, while the hash uses
 * only Id.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using PropertyChanged;
using Realms;

namespace Selnotor.DataCache.RealmIO.Models
{
    [UsedImplicitly]
    [Preserve(AllMembers = true)]
    internal sealed class CostcenterCache : RealmObject, ICacheModel
    {
        [DoNotNotify]
        public string Name { get; set; }

        [DoNotNotify]
        public DateTimeOffset? ArchivedOn { get; set; }

        [UsedImplicitly]
        public IList<SubCostcenterCache> SubCostcenters { get; } = null!;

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

        private bool Equals(CostcenterCache other)
        {
            return base.Equals(other) && string.Equals(Id, other.Id);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The type test runs before the cast, so an object of any other type compares unequal
            // instead of throwing.
            return obj is CostcenterCache && Equals((CostcenterCache) obj);
        }

        public override int GetHashCode()
        {
            // With no Id, the hash is 0.
            return Id?.GetHashCode() ?? 0;
        }
    }
}
