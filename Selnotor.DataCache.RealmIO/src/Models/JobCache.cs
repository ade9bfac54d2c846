/*
 * Defines a Realm-persisted job record keyed by Id, with a start date, an optional end date, links
 * to company, working-time-model and holiday-calendar records, and modification and
 * synchronization timestamps.
 */
using PropertyChanged;
using Realms;
using System;

namespace Selnotor.DataCache.RealmIO.Models
{
  [Preserve(true, false)]
  internal sealed class JobCache : RealmObject, ICacheModel
  {
    [DoNotNotify]
    public DateTimeOffset StartDate { get; set; }

    [DoNotNotify]
    public DateTimeOffset? EndDate { get; set; }

    /// <summary>
    /// This link and the two below it are to-one links: each refers to another Realm object instead
    /// of holding its data, and each may be null.
    /// </summary>
    [DoNotNotify]
    public CompanyCache Company { get; set; }

    [DoNotNotify]
    public WorkingTimeModelCache WorkingTimeModel { get; set; }

    [DoNotNotify]
    public HolidayCalendarCache HolidayCalendar { get; set; }

    [PrimaryKey, DoNotNotify]
    public string Id { get; set; }

    [DoNotNotify]
    public DateTimeOffset LastModified { get; set; }

    [DoNotNotify]
    public DateTimeOffset? LastSynchronized { get; set; }

    public override string ToString() => $"{GetType().Name} ({Id})";

    #region Equals

    /// <summary>
    /// Two jobs are equal only when the base comparison succeeds and the Id strings match
    /// ordinally; string.Equals treats two null Ids as equal.
    /// </summary>
    private bool Equals(JobCache other) => base.Equals(other) && string.Equals(Id, other.Id);

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is JobCache && Equals((JobCache)obj);
    }

    public override int GetHashCode() => Id == null ? 0 : Id.GetHashCode();

    #endregion
  }
}
