/*
 * Formats a DateTime with the culture's short time pattern, prefixing "Now" when its time of day
 * equals the current one.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;
using Selnotor.DataModels.Services;

namespace Selnotor.BusinessLayer.MvxAddons.ValueConverters
{
    public sealed class TimeValueConverter : MvxValueConverter<DateTime, string>
    {
        protected override string Convert(DateTime value, Type targetType, object parameter, CultureInfo culture)
        {
            var time = value.TimeOfDay;
            // Equality is to the tick and the date part is ignored, so the prefix appears only on
            // an exact time-of-day match.
            var currentTime = DateTimeOffset.Now.TimeOfDay;

            if (time == currentTime)
            {
                return "Now (" + value.ToString(culture.DateTimeFormat.ShortTimePattern) + ")";
            }

            return value.ToString(culture.DateTimeFormat.ShortTimePattern);
        }
    }
}
