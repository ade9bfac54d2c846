/*
 * Named holiday list; UpdateDuration passes its Holidays to the duration calculation.
 */
using System;
using System.Collections.Generic;

namespace Selnotor.DataModels.Models
{
    public sealed class HolidayCalendar : ModelBase
    {
        public override Guid Id { get; set; }

        public string Description { get; set; }

        public DateTime? ArchivedOn { get; set; }

        public IList<Holiday> Holidays { get; set; }
    }
}
