/*
 * Defines a public Realm-persisted entry keyed by Id that records a date, a success flag and free
 * text; it implements IIdModel and has no modification timestamps.
 */
using System;
using Realms;
using PropertyChanged;

namespace Selnotor.DataCache.RealmIO.Models
{
  [Preserve(true, false)]
  public sealed class SynchronizationInfoCache : RealmObject, IIdModel
  {
    [DoNotNotify]
    public DateTimeOffset Date { get; set; }

    [DoNotNotify]
    public bool Succsessful { get; set; }

    [DoNotNotify]
    public string Information { get; set; }

    [PrimaryKey, DoNotNotify]
    public string Id { get; set; }

    public override string ToString() => $"{GetType().Name} ({Id})";

    #region Equals

    private bool Equals(SynchronizationInfoCache other) => base.Equals(other) && string.Equals(Id, other.Id);

    public override bool Equals(object obj)
    {
      // A null argument yields false and the same instance yields true before the type check;
      // because the class is sealed, the is-check accepts only this exact type.
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is SynchronizationInfoCache && Equals((SynchronizationInfoCache)obj);
    }

    public override int GetHashCode() => Id == null ? 0 : Id.GetHashCode();

    #endregion
  }
}
