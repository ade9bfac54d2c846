/*
 * Picks a background drawable from the sign of a time span, so bound views show one shape for zero
 * or positive spans and another for negative ones.
 */
using System;
using System.Globalization;

using Android.App;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;
using MvvmCross.Converters;
using Selnotor.Client.Android.Views;

namespace Selnotor.Client.Android.MvxAddons.ValueConverters
{
    public sealed class TimeSpanShapeValueConverter : MvxValueConverter<TimeSpan, Drawable>
    {
        protected override Drawable Convert(TimeSpan value, Type targetType, object parameter, CultureInfo culture)
        {
            // Zero counts as non-negative, so TimeSpan.Zero gets SpanBackground, while minus one
            // second gets SpanBackgroundNegative.
            return ContextCompat.GetDrawable(Application.Context,
                value >= TimeSpan.Zero ? Resource.Drawable.SpanBackground : Resource.Drawable.SpanBackgroundNegative);
        }
    }
}
