/*
 * Holds one amendment message as a Realm object, with a date, text, a linked user record and a
 * direction, keyed by Id.
 */
using System;
using PropertyChanged;
using Realms;

namespace Selnotor.DataCache.RealmIO.Models
{
	internal sealed class AmendmentMessageCache : RealmObject, IDeletableCacheModel
    {
		[DoNotNotify] public DateTimeOffset Date { get; set; }
		[DoNotNotify] public string Text { get; set; }
		[DoNotNotify] public UserInfoCache User { get; set; }
		[DoNotNotify] public int Direction { get; set; }
		[PrimaryKey, DoNotNotify] public string Id { get; set; }
        [DoNotNotify] public DateTimeOffset LastModified { get; set; }
        [DoNotNotify] public DateTimeOffset? LastSynchronized { get; set; }
        
        [DoNotNotify] public bool Deleted { get; set; }

        public override string ToString() => $"{GetType().Name} ({Id})";
        /// <summary>
        /// Two messages are equal only when the base RealmObject comparison holds and both Ids
        /// match; a null Id matches only another null Id.
        /// </summary>
        private bool Equals(AmendmentMessageCache other) => base.Equals(other) && string.Equals(Id, other.Id);
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is AmendmentMessageCache && Equals((AmendmentMessageCache) obj);
        }

        /// <summary>
        /// A null Id hashes to 0. Hashing only on Id keeps equal messages in the same hash bucket.
        /// </summary>
        public override int GetHashCode() => Id?.GetHashCode() ?? 0;
    }
}
