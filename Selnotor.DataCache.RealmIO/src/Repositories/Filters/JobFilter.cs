/*
 * Narrows cached jobs to those that overlap a day range. If either date is unset, the query passes
 * through unchanged.
 */
using System;
using System.Linq;
using Selnotor.DataCache.Repositories.Filters;
using Selnotor.DataCache.RealmIO.Models;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Repositories.Filters
{
    internal sealed class JobFilter : FilterBase<Job, JobCache>, IFilterJob
    {
        private DateTime? toDateFinalized;

        /// <summary>
        /// Midnight at the start of the day after ToDate, an exclusive bound that covers all of
        /// ToDate; once computed, the field keeps that value.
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

        public override IQueryable<JobCache> ConstructFilter(IQueryable<JobCache> data)
        {
            if (FromDate.HasValue && ToDateFinalized.HasValue)
            {
                var toDateFinalizedValue = new DateTimeOffset(ToDateFinalized.Value);
                var fromDateValue = new DateTimeOffset(FromDate.Value);
                // A job matches if it starts before that bound and either ends on or after
                // FromDate or has no end date.
                return data.Where(entity => entity.StartDate < toDateFinalizedValue && (entity.EndDate >= fromDateValue || entity.EndDate == null));
            }

            return data;
        }
    }
}
