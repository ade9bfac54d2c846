/*
 * Recomputes Duration and Breaks of a time entry from its job's working time model.
 */
using System;
using System.Collections.Generic;
using Selnotor.DataModels.Models;
using Selnotor.Shared.Contracts.Abstractions.Models;
using Selnotor.Shared.Core.Extensions.Models;

namespace Selnotor.DataModels.Extensions
{
    public static class TimeEntryExtensions
    {
        public static void UpdateDuration(this TimeEntry timeEntry)
        {
            (decimal duration, decimal breaks) = timeEntry.TotalDuration<IList<WorkingTime>, ClockInOut, IList<Holiday>>(
                timeEntry.Job.WorkingTimeModel.WorkingTimes,
                timeEntry.Job.HolidayCalendar?.Holidays,
                timeEntry.Type.IsProductive);

            timeEntry.Duration = duration;
            timeEntry.Breaks = breaks;
        }
    }
}
