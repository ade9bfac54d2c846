using System;
using System.Globalization;
using MvvmCross.Converters;
using Selnotor.DataModels.Services;

namespace Selnotor.BusinessLayer.MvxAddons.ValueConverters
{
    public class TimeSpanValueConverter : MvxValueConverter<TimeSpan, string>
	{
		protected override string Convert(TimeSpan value, Type targetType, object parameter, CultureInfo culture)
		{
			string formattedString;

			// With parameter "c", 1 day 2 h 5 min shows as "26:05"; otherwise it shows as
			// "1.02:05". Negative spans of a day or more take the same formats: "-168:15".
			if (value.Days != 0)
			{
				// moved this code into a parameter check since this converter is also used to format hours and minutes if a the timespan contains more then a day e.g. 01:20
				if (parameter is string s && s == "c") 
				{
					formattedString = $"{(int)value.TotalHours:###00}:{Math.Abs(value.Minutes):00}";
				}
				else
				{
					formattedString = $"{(int)value.TotalDays:###0}.{Math.Abs(value.Hours):00}:{Math.Abs(value.Minutes):00}";
				}

				return formattedString;
			}

			// A negative span under an hour has a zero hours part, so the minus sign is added by
			// hand; -5 min shows as "-00:05".
			if (value.Hours == 0)
			{
				formattedString = $"00:{Math.Abs(value.Minutes):00}";

				if (value < TimeSpan.Zero)
				{
					formattedString = "-" + formattedString;
				}

				return formattedString;
			}

			// Other negative spans carry their sign in the whole hours, so -1 h 30 min shows as
			// "-01:30".
			formattedString = $"{(int)value.TotalHours:00}:{Math.Abs(value.Minutes):00}";

			return formattedString;
		}
	}
}
