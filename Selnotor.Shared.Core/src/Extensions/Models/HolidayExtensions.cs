/*
 * Turns a holiday definition into a concrete UTC date for a year, either from a fixed month and
 * day or as an offset from Easter Sunday. It also wraps that date as a TimeRange running to the
 * next midnight, for intersecting with time periods.
 */
using System;
using Itenso.TimePeriod;
using Selnotor.Shared.Contracts.Abstractions.Models;

namespace Selnotor.Shared.Core.Extensions.Models
{
	public static class HolidayExtensions
	{
		public static ITimeRange ToTimeRangeOfYear(this IHoliday holiday, int year)
		{
			var date = ToDateTimeOfYear(holiday, year);
			// The end is always the next midnight, so a holiday with a 12-hour offset covers only
			// 12:00–24:00.
			var end = date.Date.AddDays(1);
			return new TimeRange(date, end, true);
		}

		public static DateTime ToDateTimeOfYear(this IHoliday holiday, int year)
		{
			switch (holiday.DateOfYearCalcMode)
			{
				case HolidayDateOfYearCalcMode.FixedDate:
					return new DateTime(year, holiday.Month, holiday.Day, 0, 0, 0, DateTimeKind.Utc).AddHours(holiday.OffsetHours);
				case HolidayDateOfYearCalcMode.ChristianEasterSunday:
					// Easter-based holidays apply both a day and an hour offset, while fixed dates
					// apply only the hour offset.
					return ChristianEasterSunday(year).Add(new TimeSpan(holiday.OffsetDays, holiday.OffsetHours, 0, 0));
				default:
					// Any other calculation mode throws.
					throw new NotImplementedException(holiday.DateOfYearCalcMode.ToString());
			}
		}

		/// <summary>Christian Easter as DateTime for a Year</summary>
		/// <myCite>http://de.wikipedia.org/wiki/Gau%C3%9Fsche_Osterformel</myCite>
		/// <param name="year">Year</param>
		/// <returns>Christian Easter for the Year</returns>
		private static DateTime ChristianEasterSunday(int year)
		{
			var day = 0;
			var month = 0;

			var a = year % 19;
			var b = year / 100;
			var c = (b - (b / 4) - ((8 * b + 13) / 25) + (19 * a) + 15) % 30;
			var d = c - (c / 28) * (1 - (c / 28) * (29 / (c + 1)) * ((21 - a) / 11));

			// The day is counted from March 1 and wraps into April above 31. For 2024: a=10, b=20,
			// c=4, d=4, day=4-1+28=31, giving March 31.
			day = d - (((year + (year / 4)) + d + 2 - b + (b / 4)) % 7) + 28;
			month = 3;

			if (day > 31)
			{
				//overlap to next month
				month++;
				day -= 31;
			}
			return new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc);
		}
	}
}
