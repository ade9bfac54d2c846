/*
 * Treats the bound string as the name of an Android string resource and returns that resource's
 * text, resolved through the application context.
 */
using System;
using System.Globalization;

using MvvmCross.Converters;
using MvvmCross.Platforms.Android;
using Selnotor.Client.Android.Utils;

namespace Selnotor.Client.Android.MvxAddons
{
    public sealed class GetStringValueConverter : MvxValueConverter<string, string>
    {
        /// <summary>
        /// Supplies the application context used for the resource lookup.
        /// </summary>
        private readonly IMvxAndroidGlobals androidGlobals;

        public GetStringValueConverter()
        {
        }

        public GetStringValueConverter(IMvxAndroidGlobals androidGlobals)
        {
            this.androidGlobals = androidGlobals;
        }

        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // A parameter that is not a Java.Lang.Object, such as a plain C# string, is passed on
            // as null.
            return AndroidUtils.GetStringByName<GetStringValueConverter>(androidGlobals.ApplicationContext, value, parameter as Java.Lang.Object);
        }
    }
}
