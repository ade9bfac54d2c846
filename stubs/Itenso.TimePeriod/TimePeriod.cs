// Stand-in for the TimePeriod library (Itenso.TimePeriod), which no registry serves here.
// Only what the project calls: time ranges with their duration, intersection and a collection
// that finds the periods intersecting a given one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Itenso.TimePeriod
{
    public interface ITimePeriod
    {
        DateTime Start { get; }
        DateTime End { get; }
        TimeSpan Duration { get; }
    }

    public interface ITimeRange : ITimePeriod
    {
        ITimeRange GetIntersection(ITimePeriod period);
    }

    public class TimeRange : ITimeRange
    {
        // Nothing changes a range once made, so read-only is only a mark here.
        public TimeRange(DateTime start, DateTime end, bool isReadOnly = false)
        {
            Start = start <= end ? start : end;
            End = start <= end ? end : start;
        }

        public DateTime Start { get; }
        public DateTime End { get; }
        public TimeSpan Duration => End - Start;

        // Ends are inclusive: two ranges that only touch meet in an empty range.
        public bool IntersectsWith(ITimePeriod period) => period.Start <= End && period.End >= Start;

        public ITimeRange GetIntersection(ITimePeriod period)
        {
            if (!IntersectsWith(period))
            {
                return null;
            }
            var start = period.Start > Start ? period.Start : Start;
            var end = period.End < End ? period.End : End;
            return new TimeRange(start, end);
        }
    }

    public class TimePeriodCollection : List<ITimePeriod>
    {
        public IEnumerable<ITimePeriod> IntersectionPeriods(ITimePeriod period)
        {
            return this.Where(p => new TimeRange(p.Start, p.End).IntersectsWith(period)).ToList();
        }
    }
}
