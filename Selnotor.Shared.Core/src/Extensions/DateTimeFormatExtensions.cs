/*
 * Shortens a long-date pattern by turning full weekday and month names into abbreviations ("dddd"
 * to "ddd", "MMMM" to "MMM").
 */
using System.Globalization;

namespace Selnotor.Shared.Core.Extensions
{
	public static class DateTimeFormatExtensions
	{
		public static string LongDatePatternShortened(this DateTimeFormatInfo dateTimeFormatInfo)
		{
			return dateTimeFormatInfo.LongDatePattern.Replace("dddd", "ddd").Replace("MMMM", "MMM");
		}
	}
}
