/*
 * Aggregates hours across a sequence of working times. For each element, every method sums the
 * spans of the ClockInOuts accepted by the same type predicates used for a single working time,
 * then adds those per-element totals. An empty sequence, or one with no matching entries, yields
 * 0.
 */
using System.Collections.Generic;
using System.Linq;
using Selnotor.Shared.Contracts.Abstractions.Models;

namespace Selnotor.Shared.Core.Extensions.Models
{
    public static class WorkingTimeModelExtensions
    {
        /// <summary>
        /// TClockInOut appears only in the constraints, so C# cannot infer it, and callers must
        /// name both type arguments explicitly.
        /// </summary>
        public static double TotalDuration<TWorkingTime, TClockInOut>(this TWorkingTime workingTimes)
            where TWorkingTime : IEnumerable<IWorkingTime<TClockInOut>>
            where TClockInOut : IClockInOut
        {
            return workingTimes.Sum(time => time.ClockInOuts
                .Where(cio => cio.Type.IsProductive())
                .Sum(cio => (cio.To - cio.From).TotalHours));
        }

        public static double TotalBreaks<TWorkingTime, TClockInOut>(this TWorkingTime workingTimes)
            where TWorkingTime : IEnumerable<IWorkingTime<TClockInOut>>
            where TClockInOut : IClockInOut
        {
            return workingTimes.Sum(time => time.ClockInOuts
                .Where(cio => cio.Type.IsBreak())
                .Sum(cio => (cio.To - cio.From).TotalHours));
        }

        public static double TotalBreaksWithoutOptionals<TWorkingTime, TClockInOut>(this TWorkingTime workingTimes)
            where TWorkingTime : IEnumerable<IWorkingTime<TClockInOut>>
            where TClockInOut : IClockInOut
        {
            return workingTimes.Sum(time => time.ClockInOuts
                .Where(cio => cio.Type.IsBreakNonOptional())
                .Sum(cio => (cio.To - cio.From).TotalHours));
        }
    }
}
