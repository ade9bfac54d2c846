/*
 * Defines a Realm-persisted calendar record keyed by a string Id. It holds a description, an
 * optional archive time, a list of holiday records, and modification and synchronization
 * timestamps, and it compares and hashes by Id.
 */
using PropertyChanged;
using Realms;
using System;
using System.Collections.Generic;

namespace Selnotor.DataCache.RealmIO.Models
{
  [Preserve(true, false)]
  internal sealed class HolidayCalendarCache : RealmObject, ICacheModel
  {
    [PrimaryKey, DoNotNotify]
    public string Id { get; set; }

    [DoNotNotify]
    public string Description { get; set; }

    [DoNotNotify]
    public DateTimeOffset? ArchivedOn { get; set; }

    /// <summary>
    /// Realm fills this getter-only to-many list, so entries are added to or removed from it; the
    /// list itself is never reassigned.
    /// </summary>
    public IList<HolidayCache> Holidays { get; }

    [DoNotNotify]
    public DateTimeOffset LastModified { get; set; }

    [DoNotNotify]
    public DateTimeOffset? LastSynchronized { get; set; }

    public override string ToString() => $"{GetType().Name} ({Id})";

    #region Equals

    private bool Equals(HolidayCalendarCache other) => base.Equals(other) && string.Equals(Id, other.Id);

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is HolidayCalendarCache && Equals((HolidayCalendarCache)obj);
    }

    /// <summary>
    /// Hashes only Id, returning 0 for a null Id, so objects that pass Equals share a hash.
    /// </summary>
    public override int GetHashCode() => Id == null ? 0 : Id.GetHashCode();

    #endregion
  }
}
