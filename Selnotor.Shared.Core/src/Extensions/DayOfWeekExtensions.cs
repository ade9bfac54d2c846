/*
 * Lists seven consecutive dates, starting from the first day of the week that contains today, as
 * set by the current UI culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selnotor.Shared.Core.Extensions
{
	public static class DayOfWeekExtensions
	{
		public static IEnumerable<DateTime> GetWeekDates(this DayOfWeek dayOfWeek)
		{

			var today = DateTime.Today;
			var firstDay = today.FirstDayOfWeek();

			return Enumerable.Range(0, 7).Select(i => firstDay.AddDays(i));
		}
	}
}
