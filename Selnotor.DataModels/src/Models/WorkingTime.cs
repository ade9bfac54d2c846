/*
 * One weekday's clock-in/out intervals, walked by GetAllObjects from a WorkingTimeModel.
 */
using System;
using System.Collections.Generic;
using Selnotor.Shared.Contracts.Abstractions.Models;

namespace Selnotor.DataModels.Models
{
    public sealed class WorkingTime : ModelBase, IWorkingTime<ClockInOut>
    {
        public override Guid Id { get; set; }

        public DayOfWeek Day { get; set; }

        public IList<ClockInOut> ClockInOuts { get; set; }
    }
}
