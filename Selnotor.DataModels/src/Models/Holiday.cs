/*
 * A holiday rule made of a calc mode, a month and day, and day and hour offsets. It is exposed
 * through IHoliday to the shared duration calculation, and this class computes nothing itself.
 */
using System;
using Selnotor.Shared.Contracts.Abstractions.Models;

namespace Selnotor.DataModels.Models
{
    public sealed class Holiday : ModelBase, IHoliday
    {
        public override Guid Id { get; set; }

        public string Description { get; set; }

        public HolidayDateOfYearCalcMode DateOfYearCalcMode { get; set; }

        public int Month { get; set; }
        public int Day { get; set; }
        public int OffsetDays { get; set; }
        public int OffsetHours { get; set; }
    }
}
