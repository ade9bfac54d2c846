/*
 * A job's date range with its company, working time model and holiday calendar.
 */
using System;

namespace Selnotor.DataModels.Models
{
    public sealed class Job : ModelBase
    {
        public override Guid Id { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Last whole second of EndDate's day, so 14:30 becomes 23:59:59; DateTime.MaxValue when
        /// there is no EndDate.
        /// </summary>
        public DateTime VirtualEndDate => EndDate.HasValue ? EndDate.Value.Date.Add(new TimeSpan(23, 59, 59)) : DateTime.MaxValue;

        public Company Company { get; set; }
        public WorkingTimeModel WorkingTimeModel { get; set; }
        public HolidayCalendar HolidayCalendar { get; set; }
    }
}
