/*
 * Small Android helpers: detecting 24-hour time cultures, converting between DateTime and Unix
 * milliseconds, looking up string resources by name, converting dp to pixels, boxing colors as
 * Java integers, and tinting drawables.
 */
using System;
using System.Globalization;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;
using NLog;

namespace Selnotor.Client.Android.Utils
{
    public static class AndroidUtils
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static bool Is24HourTimeCulture(CultureInfo culture)
        {
            // Formats 23:01 with the culture's short time pattern, and only a 24-hour pattern
            // shows 23. For example, de-DE gives 23:01, while en-US gives 11:01 PM.
            var testDateTime = new DateTime(1, 1, 1, 23, 1, 1);
            return testDateTime.ToString(culture.DateTimeFormat.ShortTimePattern).Contains("23");
        }

        public static DateTime FromUnixTime(long unixTimeMillis)
        {
            var origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The result has Local kind; FromMillisecondsUnixTimeToUtc keeps it in UTC.
            return origin.AddMilliseconds(unixTimeMillis).ToLocalTime();
        }

        public static DateTime FromMillisecondsUnixTimeToUtc(this long unixTimeMillis) =>
            DateTime.UnixEpoch.AddMilliseconds(unixTimeMillis);

        public static long ToUnixTime(this DateTime date)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Local and Unspecified dates are both treated as local time. Integer division drops
            // sub-millisecond ticks, so 15,004,000 ticks past the epoch gives 1500.
            return (date.ToUniversalTime().Ticks - epoch.Ticks) / TimeSpan.FromMilliseconds(1).Ticks;
        }

        public static string GetStringByName<T>(this Context context, string aString, params Java.Lang.Object[] formatArgs)
            where T : class
        {
            // GetIdentifier returns 0 for an unknown name, and the name itself is then returned
            // unformatted. Callers can therefore pass either a resource name or ready-made text.
            var id = context.Resources.GetIdentifier(aString, "string", context.PackageName);

            if (id <= 0)
            {
                Logger.Debug("String Resource with ID '{0}' not found.", aString);
                return aString;
            }

            return context.GetString(id, formatArgs);
        }

        /// <summary>
        /// Same lookup as the extension above, called without a type argument.
        /// </summary>
        public static string GetStringByName(Context context, string inputString, params Java.Lang.Object[] formatArgs)
        {
            var id = context.Resources.GetIdentifier(inputString, "string", context.PackageName);
            if (id > 0)
                return context.GetString(id, formatArgs);
            Logger.Debug("String Resource with ID '{0}' not found.", inputString);
            return inputString;
        }

        public static Java.Lang.Float DpiToPixelFloat(float dpi, Context context)
        {
            // The pixel value is truncated to an integer before boxing. For example, 10 dp at
            // density 2.625 gives 26.25, which becomes 26.
            return new Java.Lang.Float((int)global::Android.Util.TypedValue.ApplyDimension(global::Android.Util.ComplexUnitType.Dip, dpi, context.Resources.DisplayMetrics));
        }

        public static Java.Lang.Integer ColorFrom(int resourceId, Context context)
        {
            // Resolves the resource to an ARGB int for Java APIs that take a boxed Integer.
            return new Java.Lang.Integer(ContextCompat.GetColor(context, resourceId));
        }

        public static Java.Lang.Integer ColorFrom(Color color)
        {
            return new Java.Lang.Integer(color.ToArgb());
        }

        public static Drawable ApplyActionBarTint(Context context, Drawable icon)
        {
            if (icon is null)
                return null;

            // The tint is applied through a DrawableCompat wrapper, so callers must use the
            // returned drawable.
            var wrappedIcon = DrawableCompat.Wrap(icon);
            DrawableCompat.SetTint(wrappedIcon,
                ContextCompat.GetColor(context, Resource.Color.color_actionbar_icon));

            return wrappedIcon;
        }
        public static Drawable ApplyColorTint(Context context, Drawable icon, int colorId)
        {
            if (icon is null)
                return null;

            var wrappedIcon = DrawableCompat.Wrap(icon);
            DrawableCompat.SetTint(wrappedIcon,
                ContextCompat.GetColor(context, colorId));

            return wrappedIcon;
        }
    }
}
