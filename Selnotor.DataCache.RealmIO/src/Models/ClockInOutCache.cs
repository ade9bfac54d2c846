/*
 * Realm object holding From, To and Type integers plus a description, keyed by a string Id that
 * also drives equality and hashing.
 */
using System;
using PropertyChanged;
using Realms;

namespace Selnotor.DataCache.RealmIO.Models
{
	internal sealed class ClockInOutCache : RealmObject, ICacheModel, IIdModel
    {
		/// <summary>
		/// DoNotNotify excludes these properties from the change notifications that PropertyChanged
		/// weaves into the class.
		/// </summary>
		[DoNotNotify] public int From { get; set; }
		[DoNotNotify] public int To { get; set; }
		[DoNotNotify] public int Type { get; set; }
		[DoNotNotify] public string Description { get; set; }
		[PrimaryKey, DoNotNotify] public string Id { get; set; }
		[DoNotNotify] public DateTimeOffset LastModified { get; set; }
        [DoNotNotify] public DateTimeOffset? LastSynchronized { get; set; }
		
		public override string ToString() => $"{GetType().Name} ({Id})";
		private bool Equals(ClockInOutCache other) => base.Equals(other) && string.Equals(Id, other.Id);
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The type check runs before the cast, so an object of any other type returns false
            // instead of throwing.
            return obj is ClockInOutCache && Equals((ClockInOutCache) obj);
        }

        public override int GetHashCode() => Id?.GetHashCode() ?? 0;
    }
}
