using System;
using System.Collections.Generic;
using Selnotor.DataModels.Extensions;
using Selnotor.DataModels.Models;
using Selnotor.Shared.Contracts.Abstractions.Models;
using Selnotor.Shared.Core.Extensions;
using Selnotor.Shared.Core.Extensions.Models;
using Xunit;

namespace Selnotor.Tests.Shared
{
    /// <summary>
    /// The time rules the jobs rest on, through 005's and 007's own extensions.
    /// </summary>
    public class TimeCalculationTests
    {
        // Monday and Tuesday: work 08:00-12:00, mandatory break 12:00-12:30, work 12:30-17:00 with
        // an optional break 15:00-15:15; Tuesday also has a mandatory night break 01:00-01:30.
        internal static WorkingTimeModel Model()
        {
            WorkingTime Day(DayOfWeek day, params (double from, double to, ClockInOutType type)[] spans)
            {
                var list = new List<ClockInOut>();
                foreach (var (from, to, type) in spans)
                {
                    list.Add(new ClockInOut { Id = Guid.NewGuid(), From = TimeSpan.FromHours(from), To = TimeSpan.FromHours(to), Type = type });
                }
                return new WorkingTime { Id = Guid.NewGuid(), Day = day, ClockInOuts = list };
            }
            var workday = new[] { (8.0, 12.0, ClockInOutType.Work), (12.0, 12.5, ClockInOutType.Break), (12.5, 17.0, ClockInOutType.Work), (15.0, 15.25, ClockInOutType.BreakOptional) };
            var days = new List<WorkingTime>();
            foreach (var day in new[] { DayOfWeek.Monday, DayOfWeek.Thursday, DayOfWeek.Friday })
            {
                days.Add(Day(day, workday));
            }
            days.Add(Day(DayOfWeek.Tuesday, (1.0, 1.5, ClockInOutType.Break), (8.0, 12.0, ClockInOutType.Work)));
            return new WorkingTimeModel { Id = Guid.NewGuid(), WorkingTimes = days };
        }

        private static TimeEntry Entry(DateTime start, DateTime end, bool productive, bool optionalBreaks = true, IList<Holiday> holidays = null)
        {
            return new TimeEntry
            {
                StartTime = start,
                EndTime = end,
                UseOptionalBreaks = optionalBreaks,
                Type = new TimeEntryType { IsProductive = productive },
                Job = new Job { WorkingTimeModel = Model(), HolidayCalendar = holidays == null ? null : new HolidayCalendar { Holidays = holidays } },
            };
        }

        [Theory]
        // A whole day: mandatory and optional breaks are taken off.
        [InlineData(8, 0, 17, 0, true, 8.25, 0.75)]
        // Optional breaks not used: only the mandatory one counts.
        [InlineData(8, 0, 17, 0, false, 8.5, 0.5)]
        // Working only through a part of the break counts that part alone.
        [InlineData(10, 0, 12, 15, true, 2, 0.25)]
        // Working outside every break.
        [InlineData(8, 0, 12, 0, true, 4, 0)]
        public void DurationOfAProductiveEntryTakesTheBreaksItCrosses(int fromH, int fromM, int toH, int toM, bool optional, double duration, double breaks)
        {
            var monday = new DateTime(2026, 12, 7);
            var entry = Entry(monday.AddHours(fromH).AddMinutes(fromM), monday.AddHours(toH).AddMinutes(toM), true, optional);

            entry.UpdateDuration();

            Assert.Equal((decimal)duration, entry.Duration);
            Assert.Equal((decimal)breaks, entry.Breaks);
        }

        [Fact]
        public void AnEntryOverMidnightIsSplitIntoItsDays()
        {
            var entry = Entry(new DateTime(2026, 12, 7, 22, 0, 0), new DateTime(2026, 12, 8, 2, 0, 0), true);

            entry.UpdateDuration();

            Assert.Equal(3.5m, entry.Duration);
            Assert.Equal(0.5m, entry.Breaks);

            // A day that runs to midnight keeps its breaks: Monday's 0.75 h besides Tuesday's 0.5 h.
            var nightShift = Entry(new DateTime(2026, 12, 7, 8, 0, 0), new DateTime(2026, 12, 8, 2, 0, 0), true);
            nightShift.UpdateDuration();
            Assert.Equal((16.75m, 1.25m), (nightShift.Duration, nightShift.Breaks));
        }

        [Fact]
        public void AnEntryOverSeveralDaysIsMeasuredOnTheChosenDayFromItsMidnight()
        {
            // From Monday 10:00 to Thursday 11:00, as the calendar shows an absence on a chosen day.
            var entry = Entry(new DateTime(2026, 12, 7, 10, 0, 0), new DateTime(2026, 12, 10, 11, 0, 0), false);
            decimal On(int day) => entry.TotalDuration<IList<WorkingTime>, ClockInOut, IList<Holiday>>(entry.Job.WorkingTimeModel.WorkingTimes, null, false, new DateTime(2026, 12, day)).Item1;

            // Tuesday's whole 08:00-12:00, and Thursday's 08:00-11:00.
            Assert.Equal(4m, On(8));
            Assert.Equal(3m, On(10));
        }

        [Fact]
        public void AnAbsenceCountsThePlannedWorkingTimeLessHolidays()
        {
            var christmas = new Holiday { DateOfYearCalcMode = HolidayDateOfYearCalcMode.FixedDate, Month = 12, Day = 25 };
            var goodFriday = new Holiday { DateOfYearCalcMode = HolidayDateOfYearCalcMode.ChristianEasterSunday, OffsetDays = -2 };
            var holidays = new List<Holiday> { christmas, goodFriday };

            decimal Absence(DateTime day)
            {
                var entry = Entry(day, day.AddHours(23).AddMinutes(59), false, holidays: holidays);
                entry.UpdateDuration();
                return entry.Duration;
            }

            // Thursday 24 December: planned 08:00-12:00 and 12:30-17:00.
            Assert.Equal(8.5m, Absence(new DateTime(2026, 12, 24)));
            // Friday 25 December, a fixed-date holiday.
            Assert.Equal(0m, Absence(new DateTime(2026, 12, 25)));
            // Easter Sunday 2026 is 5 April, so Good Friday is 3 April; the Friday after is not.
            Assert.Equal(0m, Absence(new DateTime(2026, 4, 3)));
            Assert.Equal(8.5m, Absence(new DateTime(2026, 4, 10)));
        }

        [Fact]
        public void RoundingToAnIntervalEndsOnAMultipleOfIt()
        {
            Assert.Equal(TimeSpan.FromMinutes(15), new TimeSpan(0, 14, 40).NormalizeToMinutes(15));
            Assert.Equal(TimeSpan.FromSeconds(15), TimeSpan.FromSeconds(14.6).NormalizeToSeconds(15));
        }

        [Fact]
        public void AWeeksFirstDayIsOnOrBeforeTheDate()
        {
            // A week starting on Monday: Sunday 13 December belongs to the week of Monday 7 December.
            Assert.Equal(new DateTime(2026, 12, 7), new DateTime(2026, 12, 13).DayOfWeek(DayOfWeek.Monday));
        }

        [Fact]
        public void ClockInOutKindsAreBreaksOptionalOrProductive()
        {
            Assert.True(ClockInOutType.Work.IsProductive());
            Assert.False(ClockInOutType.Work.IsBreak());
            Assert.True(ClockInOutType.BreakOptional.IsBreak());
            Assert.True(ClockInOutType.BreakOptional.IsOptional());
            Assert.False(ClockInOutType.BreakOptional.IsProductive());
            Assert.True(ClockInOutType.Break.IsBreakNonOptional());
            Assert.False(ClockInOutType.Break.IsOptional());

            var monday = Model().WorkingTimes[0];
            Assert.Equal(8.5, monday.TotalDuration());
            Assert.Equal(0.75, monday.TotalBreaks());
            Assert.Equal(0.5, monday.TotalBreaksWithoutOptionals());
        }

        [Theory]
        // Before work, productive: the whole unbroken chain of the day.
        [InlineData(7, 0, true, 8, 0, 17, 0)]
        // During work, productive: from now to the end of the chain.
        [InlineData(10, 0, true, 10, 0, 17, 0)]
        // Non-productive: from now to the last end of the day.
        [InlineData(13, 0, false, 13, 0, 17, 0)]
        // After work: an empty range at that time.
        [InlineData(18, 0, true, 18, 0, 18, 0)]
        public void StartAndEndComeFromTheWorkingTime(int h, int m, bool productive, int fromH, int fromM, int toH, int toM)
        {
            var monday = new DateTime(2026, 12, 7);

            var (start, end) = monday.AddHours(h).AddMinutes(m)
                .CalculateStartEndFromWorkingTime<IList<WorkingTime>, ClockInOut>(Model().WorkingTimes, productive);

            Assert.Equal(monday.AddHours(fromH).AddMinutes(fromM), start);
            Assert.Equal(monday.AddHours(toH).AddMinutes(toM), end);
        }

        [Theory]
        // Without a working time: a morning opens three hours, an afternoon closes three hours.
        [InlineData(7, 7, 10)]
        [InlineData(16, 13, 16)]
        [InlineData(12, 8, 17)]
        public void StartAndEndWithoutWorkingTime(int hour, int from, int to)
        {
            var sunday = new DateTime(2026, 12, 6);

            var (start, end) = sunday.AddHours(hour).CalculateStartEndFromWorkingTime<IList<WorkingTime>, ClockInOut>(Model().WorkingTimes, true);

            Assert.Equal(sunday.AddHours(from), start);
            Assert.Equal(sunday.AddHours(to), end);
        }
    }
}
