/*
 * Sums a working time model's durations and breaks by handing its WorkingTimes list to the shared
 * library's extension methods. These return double values, not the decimal pair that
 * UpdateDuration writes into time entries.
 */
using System.Collections.Generic;
using Selnotor.DataModels.Models;
using Selnotor.Shared.Contracts.Abstractions.Models;
using Selnotor.Shared.Core.Extensions.Models;

namespace Selnotor.DataModels.Extensions
{
    public static class WorkingTimeModelExtensions
    {
        public static double TotalDuration(this WorkingTimeModel model)
        {
            return model.WorkingTimes.TotalDuration<IList<WorkingTime>, ClockInOut>();
        }

        public static double TotalBreaks(this WorkingTimeModel model)
        {
            return model.WorkingTimes.TotalBreaks<IList<WorkingTime>, ClockInOut>();
        }

        public static double TotalBreaksWithoutOptionals(this WorkingTimeModel model)
        {
            return model.WorkingTimes.TotalBreaksWithoutOptionals<IList<WorkingTime>, ClockInOut>();
        }
    }
}
