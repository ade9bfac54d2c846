/*
 * Rounds a TimeSpan to whole seconds or minutes, optionally snapped to an interval, by rebuilding
 * it from its components and dropping the smaller units.
 */
using System;

namespace Selnotor.Shared.Core.Extensions
{
	public static class TimeSpanExtensions
	{
		public static TimeSpan NormalizeToSeconds(this TimeSpan timeSpan, int intervalSizeInSeconds = 1)
		{
			var seconds = timeSpan.Seconds;
			if (timeSpan.Milliseconds != 0)
			{
				// Exactly 500 ms rounds down; only values above 500 round up.
				if (timeSpan.Milliseconds > 500)
				{
					seconds++;
				}
				else if (timeSpan.Milliseconds < -500)
				{
					seconds--;
				}
			}

			if (intervalSizeInSeconds > 1)
			{
				// The remainder comes from the rounded seconds; with an interval of 15, 37 s gives
				// remainder 7, which is rounded down to 30 s.
				var remainder = seconds % intervalSizeInSeconds;
				if (remainder != 0)
				{
					seconds -= remainder;
					if (remainder > intervalSizeInSeconds / 2)
					{
						seconds += intervalSizeInSeconds;
					}
				}
			}

			return new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, seconds, 0);
		}

		public static TimeSpan NormalizeToMinutes(this TimeSpan timeSpan, int intervalSizeInMinutes = 1)
		{
			// Seconds of 30 or more add a minute, so 1:59:45 gives minutes=60, which the
			// constructor carries over into 2:00:00.
			var minutes = timeSpan.Minutes;
			if (timeSpan.Seconds != 0)
			{
				if (timeSpan.Seconds >= 30)
				{
					minutes++;
				}
				else if (timeSpan.Seconds < -30)
				{
					minutes--;
				}
			}

			if (intervalSizeInMinutes > 1)
			{
				// With interval 15, a remainder of 7 rounds down because 15/2 is 7 in integer
				// math, while a remainder of 8 rounds up to the next quarter hour.
				var remainder = minutes % intervalSizeInMinutes;
				if (remainder != 0)
				{
					minutes -= remainder;
					if (remainder > intervalSizeInMinutes / 2)
					{
						minutes += intervalSizeInMinutes;
					}
				}
			}

			return new TimeSpan(timeSpan.Days, timeSpan.Hours, minutes, 0, 0);
		}
	}
}
