/*
 * Defines a Realm-persisted named record keyed by Id, with an optional archive time and
 * modification and synchronization timestamps, compared and hashed by Id.
 */
using PropertyChanged;
using Realms;
using System;

namespace Selnotor.DataCache.RealmIO.Models
{
  [Preserve(true, false)]
  internal sealed class SubCostcenterCache : RealmObject, ICacheModel
  {
    [DoNotNotify]
    public string Name { get; set; }

    [DoNotNotify]
    public DateTimeOffset? ArchivedOn { get; set; }

    [PrimaryKey, DoNotNotify]
    public string Id { get; set; }

    [DoNotNotify]
    public DateTimeOffset LastModified { get; set; }

    [DoNotNotify]
    public DateTimeOffset? LastSynchronized { get; set; }

    /// <summary>
    /// Gives the runtime type name and Id, e.g. "SubCostcenterCache (42)" for Id "42", or
    /// "SubCostcenterCache ()" when Id is null.
    /// </summary>
    public override string ToString() => $"{GetType().Name} ({Id})";

    #region Equals

    private bool Equals(SubCostcenterCache other) => base.Equals(other) && string.Equals(Id, other.Id);

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is SubCostcenterCache && Equals((SubCostcenterCache)obj);
    }

    public override int GetHashCode() => Id == null ? 0 : Id.GetHashCode();

    #endregion
  }
}
