/*
 * Extension methods on DateTime for rounding, finding week starts and deriving a start and end
 * pair from a weekly working-time model. Minute and second rounding split the value into date and
 * time of day and hand the time part to the TimeSpan rounding. CalculateStartEndFromWorkingTime
 * picks the model entry for the weekday, then falls back to fixed hours or walks that day's
 * clock-in/out spans in order of start time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Selnotor.Shared.Contracts.Abstractions.Models;

namespace Selnotor.Shared.Core.Extensions
{
	public static class DateTimeExtensions
	{
		#region Public Methods and Operators

		public static DateTime Truncate(this DateTime dateTime, long resolution = TimeSpan.TicksPerMinute)
		{
			// A zero resolution returns the value unchanged, because the modulo below would
			// otherwise divide by zero.
			if (resolution == 0)
			{
				return dateTime;
			}

			// Drops the remainder ticks, so 10:07:42 with the default minute resolution becomes
			// 10:07:00.
			return dateTime.AddTicks(-(dateTime.Ticks % resolution));
		}

		public static DateTime FirstDayOfWeek(this DateTime dateTime)
		{
			// The result depends on the current thread's UI culture, not on the date itself.
			var day = CultureInfo.CurrentUICulture.DateTimeFormat.FirstDayOfWeek;
			return dateTime.DayOfWeek(day);
		}

		public static DateTime DayOfWeek(this DateTime dateTime, DayOfWeek day)
		{
			// Goes back to the latest such weekday on or before the date, so for day Monday a
			// Sunday input moves back six days.
			return dateTime.Date.AddDays(-(((int)dateTime.DayOfWeek - (int)day + 7) % 7));
		}

		public static DateTime NormalizeToMinutes(this DateTime dateTime, int intervalSizeInMinutes = 1)
		{
			// Rounding can reach a full day, so 23:59:40 becomes 24:00 and the result rolls over
			// to the next midnight.
			var normalized = dateTime.TimeOfDay.NormalizeToMinutes(intervalSizeInMinutes);
			return dateTime.Date.AddTicks(normalized.Ticks);
		}

		public static DateTime NormalizeToSeconds(this DateTime dateTime, int intervalSizeInSeconds = 1)
		{
			var normalized = dateTime.TimeOfDay.NormalizeToSeconds(intervalSizeInSeconds);
			return dateTime.Date.AddTicks(normalized.Ticks);
		}

		public static Tuple<DateTime, DateTime> CalculateStartEndFromWorkingTime<TWorkingTimeModel, TClockInOut>(
			this DateTime forDay,
			TWorkingTimeModel workingTimes,
			bool productive)
			where TWorkingTimeModel : IEnumerable<IWorkingTime<TClockInOut>>
			where TClockInOut : IClockInOut
		{
			var forDayDate = forDay.Date;
			// SingleOrDefault throws if the model holds more than one entry for the weekday. A
			// null model gives null and takes the default branch.
			var specificDayWorkingTimes = workingTimes?.SingleOrDefault(time => time.Day == forDay.DayOfWeek);
			DateTime end;
			DateTime start;
			if (specificDayWorkingTimes == null)
			{
				// Hours 6 to 9 make the time a start with three hours after it, so 07:30 gives
				// 07:30–10:30. Hours 15 to 19 make it an end with three hours before it. Any other
				// hour gives 08:00–17:00.
				if (forDay.Hour > 5 && forDay.Hour < 10)
				{
					start = forDay;
					end = start.AddHours(3);
				}
				else if (forDay.Hour > 14 && forDay.Hour < 20)
				{
					end = forDay;
					start = end.AddHours(-3);
				}
				else
				{
					// Default Start - End
					start = forDayDate.Add(TimeSpan.FromHours(8));
					end = forDayDate.Add(TimeSpan.FromHours(17));
				}
			}
			else
			{
				// Takes the earliest span that has not yet ended at the given time of day.
				var currentClockInOutSpan = specificDayWorkingTimes.ClockInOuts
					.Where(w => w.To > forDay.TimeOfDay)
					.OrderBy(cio => cio.From)
					.FirstOrDefault();
				if (currentClockInOutSpan != null)
				{
					// The start never lies before forDay, so a span that is already running starts
					// at forDay's time.
					start = forDayDate.Add(currentClockInOutSpan.From < forDay.TimeOfDay ? forDay.TimeOfDay : currentClockInOutSpan.From);
					if (productive)
					{
						var cioArray = specificDayWorkingTimes.ClockInOuts.OrderBy(cio => cio.From).ToArray();
						var initialIndex = Array.IndexOf(cioArray, currentClockInOutSpan);
						// Move up consecutives ClockInOuts (do not leave breaks!)
						int i, j;
						// Walks back and then forward over neighbours whose end and start match to
						// the minute. Spans 08:00–10:00, 10:00–12:00 and 13:00–17:00 at 09:00 give
						// 08:00–12:00, and the start is then raised to 09:00.
						for (i = initialIndex, j = i-1; i >= 1; i = j, j = i-1)
						{
							if (cioArray[i].From.NormalizeToMinutes() != cioArray[j].To.NormalizeToMinutes())
							{
								break;
							}
						}
						var foundcioFrom = cioArray[i];
						// Move down consecutives ClockInOuts (do not leave breaks!)
						for (i = initialIndex, j = i+1; i < cioArray.Length-1; i = j, j = i+1)
						{
							if (cioArray[i].To.NormalizeToMinutes() != cioArray[j].From.NormalizeToMinutes())
							{
								break;
							}
						}

						start = forDayDate.Add(foundcioFrom.From);
						end = forDayDate.Add(cioArray[i].To);
						// The productive time frame must not go backwards
						if (forDay > start)
						{
							start = forDay;
						}
					}
					else
					{
						// Continue with Breaks
						var lastClockInOutToTime = specificDayWorkingTimes.ClockInOuts
							.Where(w => w.To > forDay.TimeOfDay)
							.OrderByDescending(cio => cio.To)
							.FirstOrDefault();
						// Ends at the latest end among the spans still running, bridging breaks
						// between them; in the example above at 09:00 the end is 17:00.
						end = forDayDate.Add(lastClockInOutToTime != null ? lastClockInOutToTime.To : currentClockInOutSpan.To);
					}
				}
				else
				{
					// After the last span has ended, start and end are both forDay, a zero-length
					// range.
					start = forDayDate.Add(forDay.TimeOfDay);
					end = forDayDate.Add(forDay.TimeOfDay);
				}
			}

			return new Tuple<DateTime, DateTime>(start, end);
		}

		#endregion
	}
}
