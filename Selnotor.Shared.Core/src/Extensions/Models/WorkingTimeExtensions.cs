/*
 * Extension methods on a single IWorkingTime that filter its ClockInOuts by entry type and either
 * sum the matching entries' spans into hours or return them as lazy sequences. The totals classify
 * entries with the IsProductive, IsBreak and IsBreakNonOptional helpers on the type. The All*
 * selectors compare directly against ClockInOutType values. No state is kept, and each call reads
 * ClockInOuts afresh.
 */
using System.Collections.Generic;
using System.Linq;
using Selnotor.Shared.Contracts.Abstractions.Models;

namespace Selnotor.Shared.Core.Extensions.Models
{
    public static class WorkingTimeExtensions
    {
        /// <summary>
        /// Each matching entry adds (To - From).TotalHours, so 08:00 to 12:30 adds 4.5. No matches
        /// give 0, and an entry ending before it starts subtracts hours.
        /// </summary>
        public static double TotalDuration<TClockInOut>(this IWorkingTime<TClockInOut> workingTimes)
            where TClockInOut : IClockInOut
        {
            return workingTimes.ClockInOuts
                .Where(cio => cio.Type.IsProductive())
                .Sum(cio => (cio.To - cio.From).TotalHours);
        }

        public static double TotalBreaks<TClockInOut>(this IWorkingTime<TClockInOut> workingTimes)
            where TClockInOut : IClockInOut
        {
            return workingTimes.ClockInOuts
                .Where(cio => cio.Type.IsBreak())
                .Sum(cio => (cio.To - cio.From).TotalHours);
        }

        public static double TotalBreaksWithoutOptionals<TClockInOut>(this IWorkingTime<TClockInOut> workingTimes)
            where TClockInOut : IClockInOut
        {
            return workingTimes.ClockInOuts
                .Where(cio => cio.Type.IsBreakNonOptional())
                .Sum(cio => (cio.To - cio.From).TotalHours);
        }

        /// <summary>
        /// Returns a deferred query that filters only when enumerated and re-reads ClockInOuts each
        /// time, so later changes to the list show up.
        /// </summary>
        public static IEnumerable<TClockInOut> AllWorkingTimes<TClockInOut>(this IWorkingTime<TClockInOut> workingTime)
            where TClockInOut : IClockInOut
        {
            return workingTime.ClockInOuts.Where(cio => cio.Type == ClockInOutType.Work);
        }

        public static IEnumerable<TClockInOut> AllOptionalBreaks<TClockInOut>(this IWorkingTime<TClockInOut> workingTime)
            where TClockInOut : IClockInOut
        {
            return workingTime.ClockInOuts.Where(cio => cio.Type == ClockInOutType.BreakOptional);
        }

        public static IEnumerable<TClockInOut> AllNonOptionalBreaks<TClockInOut>(this IWorkingTime<TClockInOut> workingTime)
            where TClockInOut : IClockInOut
        {
            return workingTime.ClockInOuts.Where(cio => cio.Type == ClockInOutType.Break);
        }

        /// <summary>
        /// Matches exactly Break and BreakOptional by equality, independent of whatever IsBreak
        /// accepts in TotalBreaks.
        /// </summary>
        public static IEnumerable<TClockInOut> AllBreaks<TClockInOut>(this IWorkingTime<TClockInOut> workingTime)
            where TClockInOut : IClockInOut
        {
            return workingTime.ClockInOuts.Where(
                cio => cio.Type == ClockInOutType.Break || cio.Type == ClockInOutType.BreakOptional);
        }
    }
}
