// Stand-in for MvvmCross value converters, the Visibility plugin's converters and the
// PictureChooser plugin's task interface (not served here).
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using MvvmCross.UI;

namespace MvvmCross.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>Typed converter: values of another type pass through unconverted.</summary>
    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        /// <summary>
        /// Input that is not a TFrom comes back unchanged in this stub. MvvmCross instead casts
        /// every input to TFrom, and returns its unset binding value when the cast or the
        /// conversion throws.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is TFrom from || (value == null && default(TFrom) == null)
                ? Convert((TFrom)value, targetType, parameter, culture)
                : value;

        /// <summary>
        /// ConvertBack likewise returns unchanged a value that is not a TTo. MvvmCross casts it and
        /// gives its unset binding value on failure.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is TTo to ? ConvertBack(to, targetType, parameter, culture) : value;

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();

        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();
    }
}

namespace MvvmCross.UI
{
    public enum MvxVisibility
    {
        Visible,
        Hidden,
        Collapsed
    }
}

namespace MvvmCross.Plugin.Visibility
{
    /// <summary>
    /// Visible for a "true" value: true, a non-zero number, a non-empty string or collection, any
    /// other non-null object; collapsed otherwise.
    /// </summary>
    public class MvxVisibilityValueConverter : Converters.IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => Convert(value, parameter, culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();

        protected virtual MvxVisibility Convert(object value, object parameter, CultureInfo culture)
        {
            var visible = value switch
            {
                null => false,
                bool b => b,
                string s => s.Length > 0,
                ICollection c => c.Count > 0,
                IConvertible n when value.GetType().IsPrimitive || value is decimal => n.ToDouble(culture) != 0,
                _ => true
            };
            return visible ? MvxVisibility.Visible : MvxVisibility.Collapsed;
        }
    }

    public class MvxInvertedVisibilityValueConverter : MvxVisibilityValueConverter
    {
        protected override MvxVisibility Convert(object value, object parameter, CultureInfo culture) =>
            base.Convert(value, parameter, culture) == MvxVisibility.Visible ? MvxVisibility.Collapsed : MvxVisibility.Visible;
    }
}

namespace MvvmCross.Plugin.PictureChooser
{
    /// <summary>Implemented by the platform: hands the picked picture over as a stream.</summary>
    public interface IMvxPictureChooserTask
    {
        void ChoosePictureFromLibrary(int maxPixelDimension, int percentQuality, Action<Stream> pictureAvailable, Action assumeCancelled);
    }
}
