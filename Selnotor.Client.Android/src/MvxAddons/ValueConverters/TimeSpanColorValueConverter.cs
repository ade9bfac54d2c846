using System;
using System.Globalization;

using Android.App;
using Android.Graphics;
using AndroidX.Core.Content;
using MvvmCross.Converters;

namespace Selnotor.Client.Android.MvxAddons.ValueConverters
{
    public sealed class TimeSpanColorValueConverter : MvxValueConverter<TimeSpan, Color>
    {
        /*
         * Takes in a .Net TimeSpan , returns a Xamarin Color
         * 
         * Simlar to the converter BooleanColorValueConverterPair, there's a couple
         * of steps to convert a TimeSpan to a Color, first we check to see if the 
         * TimeSpan is between 0 and 1 because in this case we always want to be grayish 
         * 
         * Second we check for the use of the optional ConverterParameter

         * Third we check if the value is lower than or equal to zero and
         * we also want to have the color red.
         * 
         * Fourth default behaviour is to return the color green
         * 
         */
        protected override Color Convert(TimeSpan value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any span under one minute in magnitude is neutral, for example 45 seconds or -30
            // seconds. Whole days with zero hours and minutes, such as exactly 2 or minus 2 days,
            // still get a colour, because their length in days is not under 1.
            if (value == TimeSpan.Zero || (value.Hours == 0 && value.Minutes == 0 && value.Duration().TotalDays < 1))
                return new Color(ContextCompat.GetColor(Application.Context, Resource.Color.neutral));

            // Only the parameter "c" tells negative from positive. Without it, even negative spans
            // come out dark green.
            if (parameter is string converterParameter && converterParameter == "c")
            {
                return value < TimeSpan.Zero
                    ? new Color(ContextCompat.GetColor(Application.Context, Resource.Color.darkRed))
                    : new Color(ContextCompat.GetColor(Application.Context, Resource.Color.green));
            }

            return new Color(ContextCompat.GetColor(Application.Context, Resource.Color.darkGreen));
        }
    }
}
