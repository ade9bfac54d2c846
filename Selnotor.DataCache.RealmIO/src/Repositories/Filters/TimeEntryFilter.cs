/*
 * Narrows cached time entries to those that overlap a day range. If either date is unset, the
 * query passes through unchanged.
 */
using System;
using System.Linq;
using Selnotor.DataCache.Repositories.Filters;
using Selnotor.DataCache.RealmIO.Models;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Repositories.Filters
{
    internal sealed class TimeEntryFilter : FilterBase<TimeEntry, TimeEntryCache>, IFilterTimeEntry
    {
        private DateTime? toDateFinalized;

        /// <summary>
        /// Gives midnight after ToDate as an exclusive end, so an entry that starts late on ToDate
        /// still matches; the first value computed is kept.
        /// </summary>
        private DateTime? ToDateFinalized
        {
            get
            {
                if (toDateFinalized is null && ToDate.HasValue)
                {
                    toDateFinalized = ToDate.Value.Date.AddDays(1);
                }

                return toDateFinalized;
            }
        }

        public DateTime? FromDate { get; set; }

        public DateTime? ToDate { get; set; }

        public override IQueryable<TimeEntryCache> ConstructFilter(IQueryable<TimeEntryCache> data)
        {
            if (FromDate.HasValue && ToDateFinalized.HasValue)
            {
                var toDateFinalizedValue = new DateTimeOffset(ToDateFinalized.Value);
                var fromDateValue = new DateTimeOffset(FromDate.Value);
                // Unlike the job filter, an entry needs an end time on or after FromDate. Each
                // DateTimeOffset takes its offset from the Kind of the DateTime it is built from.
                return data.Where(entity => entity.StartTime < toDateFinalizedValue && entity.EndTime >= fromDateValue);
            }

            return data;
        }
    }
}
