/*
 * Stores an amendment as a Realm object. It holds a status, a start and end time, a break option,
 * links to cost centre, sub cost centre, time entry and entry type records, and a list of message
 * records. Id is the primary key. Equality and hashing both use it, so equal instances always
 * share a hash.
 */
using System;
using System.Collections.Generic;
using PropertyChanged;
using Realms;

namespace Selnotor.DataCache.RealmIO.Models
{
	internal sealed class AmendmentCache : RealmObject, IDeletableCacheModel
    {
		[DoNotNotify] public int Status { get; set; }
		[DoNotNotify] public DateTimeOffset StartTime { get; set; }
		[DoNotNotify] public DateTimeOffset EndTime { get; set; }
		[DoNotNotify] public bool UseOptionalBreaks { get; set; }
		[DoNotNotify] public CostcenterCache Costcenter { get; set; }
		[DoNotNotify] public SubCostcenterCache SubCostcenter { get; set; }
		[DoNotNotify] public TimeEntryCache TimeEntry { get; set; }
		[DoNotNotify] public TimeEntryTypeCache TimeEntryType { get; set; }
		/// <summary>
		/// Because this list has only a getter, Realm supplies and manages the collection. Messages
		/// are added to the list rather than the property being replaced. Unlike the other
		/// properties, it carries no DoNotNotify.
		/// </summary>
		public IList<AmendmentMessageCache> Messages { get; }
		
        [PrimaryKey, DoNotNotify] public string Id { get; set; }
        [DoNotNotify] public DateTimeOffset LastModified { get; set; }
        [DoNotNotify] public DateTimeOffset? LastSynchronized { get; set; }

        [DoNotNotify] public bool Deleted { get; set; }

        public override string ToString() => $"{GetType().Name} ({Id})";
        private bool Equals(AmendmentCache other) => base.Equals(other) && string.Equals(Id, other.Id);
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is AmendmentCache && Equals((AmendmentCache) obj);
        }
        public override int GetHashCode() => Id?.GetHashCode() ?? 0;
    }
}
