/*
 * Stores a company as a Realm object keyed by its string Id, with an optional settings object and
 * a Realm-managed list of cost centers. Equality and hashing both rest on Id, so two instances
 * with the same Id always share a hash code. ToString prints the type name and the Id. The stored
 * properties are marked so the property-change weaver skips them.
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
    internal sealed class CompanyCache : RealmObject, ICacheModel
    {
        [DoNotNotify]
        public string Name { get; set; }

        [DoNotNotify]
        public CompanySettingsCache? Settings { get; set; }

        [UsedImplicitly]
        public IList<CostcenterCache> Costcenters { get; } = null!;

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

        private bool Equals(CompanyCache other)
        {
            return base.Equals(other) && string.Equals(Id, other.Id);
        }

        public override bool Equals(object? obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is CompanyCache && Equals((CompanyCache) obj);
        }

        public override int GetHashCode()
        {
            // A null Id hashes to 0 instead of throwing.
            return Id?.GetHashCode() ?? 0;
        }
    }
}
