/*
 * Extends the MvvmCross visibility converter so a collection is shown only when it holds more
 * items than a count passed as the parameter.
 */
using System;
using System.Collections;
using System.Globalization;
using MvvmCross.Plugin.Visibility;
using MvvmCross.UI;

namespace Selnotor.BusinessLayer.MvxAddons.ValueConverters
{
    public sealed class SelnotorVisibilityValueConverter : MvxVisibilityValueConverter
    {
        protected override MvxVisibility Convert(object value, object parameter, CultureInfo culture)
        {
            // The base result is still returned for null values and for values that are not an
            // ICollection.
            var baseResult = base.Convert(value, parameter, culture);
            if (value == null) return baseResult;

            // The threshold stays 0 unless the parameter is a boxed int or long, so a string such
            // as "2" is ignored. With parameter 2, three items give Visible and two give
            // Collapsed.
            var parameterValue = 0L;
            switch (parameter)
            {
                case long l:
                    parameterValue = l;
                    break;
                case int i:
                    parameterValue = i;
                    break;
            }

            if (!(value is ICollection collection))
                return baseResult;

            return collection.Count > parameterValue ? MvxVisibility.Visible : MvxVisibility.Collapsed;
        }
    }
}
