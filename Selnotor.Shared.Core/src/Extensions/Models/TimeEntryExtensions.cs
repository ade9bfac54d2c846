/*
 * Measures how much of a time entry counts as work against a weekly working-time model. Duration
 * first splits the entry into one range per calendar day. With isProductive it counts all elapsed
 * time and subtracts configured breaks. Otherwise it sums only the overlap with productive
 * clock-in/out spans, minus holidays. The Total variants turn the TimeSpans into hours rounded up
 * to four decimals. DebitDuration first widens the entry to whole days, giving the scheduled time
 * of those days.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Itenso.TimePeriod;
using Selnotor.Shared.Contracts.Abstractions.Models;
using Selnotor.Shared.Contracts.API.Messages;

namespace Selnotor.Shared.Core.Extensions.Models
{
	public static class TimeEntryExtensions
	{
		public static Tuple<decimal, decimal> TotalDuration<TWorkingTime, TClockInOut, THoliday>(
			this ITimeEntry timeEntry,
			TWorkingTime workingTimeModel,
			THoliday holidays,
			bool isProductive,
			DateTime specificDate = default)
			where TWorkingTime : IEnumerable<IWorkingTime<TClockInOut>>
			where TClockInOut : IClockInOut
			where THoliday : IEnumerable<IHoliday>
		{
			var (productiveDuration, nonProductiveDuration) = timeEntry.Duration<TWorkingTime, TClockInOut, THoliday>(workingTimeModel, holidays, isProductive, specificDate);
			// Rounds up at the fourth decimal, so 1 h 20 min (1.3333… h) becomes 1.3334.
			var productiveDurationHours = Math.Ceiling((decimal)productiveDuration.TotalHours * 10000) / 10000;
			var nonProductiveDurationHours = Math.Ceiling((decimal)nonProductiveDuration.TotalHours * 10000) / 10000;

			return new Tuple<decimal, decimal>(productiveDurationHours, nonProductiveDurationHours);
		}

		public static Tuple<TimeSpan, TimeSpan> Duration<TWorkingTime, TClockInOut, THoliday>(
			this ITimeEntry timeEntry,
			TWorkingTime workingTimeModel,
			THoliday holidays,
			bool isProductive,
			DateTime specificDate = default)
			where TWorkingTime : IEnumerable<IWorkingTime<TClockInOut>>
			where TClockInOut : IClockInOut
			where THoliday : IEnumerable<IHoliday>
		{
			var ranges = new List<TimeRange>();
			var start = timeEntry.StartTime;
			var startDate = start.Date;
			// Calculate the days affected in the TimeEntry (possible more than 1 day)
			if (startDate.Equals(timeEntry.EndTime.Date))
			{
				ranges.Add(new TimeRange(timeEntry.StartTime, timeEntry.EndTime));
			}
			else
			{
				// With specificDate set, only that one day is measured, starting at the entry's
				// start on its first day and at midnight on any later day.
				var initialDate = specificDate == default || specificDate.Date == startDate
										 ? timeEntry.StartTime
										 : specificDate.Date;
				var end = specificDate == default
							  ? timeEntry.EndTime
							  : initialDate.Date.AddDays(1);
				// Without specificDate, Mon 22:00 to Wed 02:00 yields Mon 22:00–Tue 00:00, Tue
				// 00:00–Wed 00:00 and Wed 00:00–02:00.
				while (initialDate < end)
				{
					var fixedInitialDate = initialDate.Date;
					var nextInitialDate = fixedInitialDate.AddDays(1);
					var endDate = fixedInitialDate.Equals(timeEntry.EndTime.Date)
									  ? timeEntry.EndTime
									  : nextInitialDate;

					ranges.Add(new TimeRange(initialDate, endDate));
					initialDate = nextInitialDate;
				}
			}

			if (isProductive)
			{
				var productiveDuration = TimeSpan.Zero;
				var nonProductiveDuration = TimeSpan.Zero;
				foreach (var day in ranges)
				{
					// In this mode every elapsed minute counts, and breaks that overlap the day
					// are subtracted afterwards.
					productiveDuration += day.Duration;
					// This branch has no catch, so a null model or duplicate weekday entries throw
					// to the caller.
					var specificDayWorkingTimes = workingTimeModel.SingleOrDefault(time => time.Day == day.Start.DayOfWeek);
					if (specificDayWorkingTimes != null)
					{
						var clockInOuts = timeEntry.UseOptionalBreaks
											  ? specificDayWorkingTimes.AllBreaks()
											  : specificDayWorkingTimes.AllNonOptionalBreaks();
						// Keeps only breaks that end after the range starts and begin before it
						// ends. The end is measured from that day's midnight, so a range ending at
						// the next midnight compares as 24:00.
						nonProductiveDuration += CalculateTotalBreaks(
							day,
							clockInOuts
								.Where(cio => cio.To > day.Start.TimeOfDay && cio.From < day.End - day.Start.Date));
					}
				}

				return new Tuple<TimeSpan, TimeSpan>(
					(productiveDuration - nonProductiveDuration).NormalizeToMinutes(),
					nonProductiveDuration.NormalizeToMinutes());
			}

			// Any exception below falls back to the raw elapsed time rounded to minutes. For
			// example, a null model lands here.
			try
			{
				var productiveDuration = new TimeSpan(0, 0, 0);
				var holidayPeriods = new TimePeriodCollection();
				if (holidays != null)
				{
					foreach (var holiday in holidays)
					{
						// Each holiday is resolved for the start year and, when the entry crosses
						// a year boundary, also for the end year.
						if (timeEntry.StartTime.Year == timeEntry.EndTime.Year)
						{
							holidayPeriods.Add(holiday.ToTimeRangeOfYear(timeEntry.StartTime.Year));
						}
						else
						{
							holidayPeriods.Add(holiday.ToTimeRangeOfYear(timeEntry.StartTime.Year));
							holidayPeriods.Add(holiday.ToTimeRangeOfYear(timeEntry.EndTime.Year));
						}
					}
				}
				foreach (var day in ranges)
				{
					var specificDayWorkingTimes = workingTimeModel.SingleOrDefault(x => x.Day == day.Start.DayOfWeek);
					if (specificDayWorkingTimes != null)
					{
						// Only productive span types add time; break spans are simply not counted
						// here.
						var productiveClockInOuts = specificDayWorkingTimes.ClockInOuts.Where(clockInOut => clockInOut.Type.IsProductive());
						foreach (var specificDayWorkingTime in productiveClockInOuts)
						{
							var cioTimeRange = new TimeRange(
								day.Start.Date + specificDayWorkingTime.From,
								day.Start.Date + specificDayWorkingTime.To,
								true);
							var cioRangeIntersection = day.GetIntersection(cioTimeRange);
							// A null intersection means the span does not touch this day's range.
							if (cioRangeIntersection != null)
							{
								productiveDuration += cioRangeIntersection.Duration;
								// Check if defined ClockInOutTimes are intersecting with the holidays   
								foreach (var holidayPeriod in holidayPeriods.IntersectionPeriods(cioRangeIntersection))
								{
									var holidayInt = cioRangeIntersection.GetIntersection(holidayPeriod);

									productiveDuration -= holidayInt.Duration;
								}
							}
						}
					}
				}

				// This mode reports no non-productive time.
				return new Tuple<TimeSpan, TimeSpan>(productiveDuration.NormalizeToMinutes(), TimeSpan.Zero);
			}
			catch (Exception)
			{
				return new Tuple<TimeSpan, TimeSpan>((timeEntry.EndTime - timeEntry.StartTime).NormalizeToMinutes(), TimeSpan.Zero);
			}
		}

		public static Tuple<decimal, decimal> TotalDebitDuration<TWorkingTime, TClockInOut, THoliday>(
			this ITimeEntry timeEntry,
			TWorkingTime workingTimeModel,
			THoliday holidays,
			DateTime specificDate = default)
			where TWorkingTime : IEnumerable<IWorkingTime<TClockInOut>>
			where TClockInOut : IClockInOut
			where THoliday : IEnumerable<IHoliday>
		{
			var (productiveDuration, nonProductiveDuration) = timeEntry.DebitDuration<TWorkingTime, TClockInOut, THoliday>(workingTimeModel, holidays, specificDate);
			var productiveDurationHours = Math.Ceiling((decimal)productiveDuration.TotalHours * 10000) / 10000;
			var nonProductiveDurationHours = Math.Ceiling((decimal)nonProductiveDuration.TotalHours * 10000) / 10000;

			return new Tuple<decimal, decimal>(productiveDurationHours, nonProductiveDurationHours);
		}

		public static Tuple<TimeSpan, TimeSpan> DebitDuration<TWorkingTime, TClockInOut, THoliday>(
			this ITimeEntry timeEntry,
			TWorkingTime workingTimeModel,
			THoliday holidays,
			DateTime specificDate = default)
			where TWorkingTime : IEnumerable<IWorkingTime<TClockInOut>>
			where TClockInOut : IClockInOut
			where THoliday : IEnumerable<IHoliday>
		{
			// Widens the entry to 00:00 through 23:59:59 of its last day. A one-hour entry on a
			// day with 08:00–12:00 and 13:00–17:00 scheduled therefore yields 8 h.
			var clonedTimeEntry = new TimeEntry()
									  {
										  StartTime = timeEntry.StartTime.Date,
										  EndTime = timeEntry.EndTime.Date.Add(new TimeSpan(23,59,59))
									  };
			return clonedTimeEntry.Duration<TWorkingTime, TClockInOut, THoliday>(workingTimeModel, holidays, false, specificDate);
		}

		/// <summary>
		/// Sums the overlap of each break span with the day range. It relies on the caller's filter
		/// so that every span overlaps, since Duration is read from the intersection without a null
		/// check.
		/// </summary>
		private static TimeSpan CalculateTotalBreaks<TClockInOut>(TimeRange day, IEnumerable<TClockInOut> clockInOuts)
			where TClockInOut : IClockInOut
		{
			var total = TimeSpan.Zero;
			foreach (var specificDayWorkingTime in clockInOuts)
			{
				var startTimeRange = day.Start.Date + specificDayWorkingTime.From;
				var endTimeRange = day.Start.Date + specificDayWorkingTime.To;

				var cioInterval = new TimeRange(startTimeRange, endTimeRange, true);
				var cioRangeIntersection = day.GetIntersection(cioInterval);
				total = total.Add(cioRangeIntersection.Duration);
			}

			return total;
		}
	}
}
