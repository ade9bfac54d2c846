using System;
using System.Globalization;
using Selnotor.BusinessLayer.MvxAddons.ValueConverters;
using Xunit;

namespace Selnotor.Tests.BusinessLayer
{
    public sealed class TimeSpanValueConverterTests
    {
        /// <summary>Spans of a day or more, either sign, as total hours with "c" and as days otherwise.</summary>
        [Theory]
        [InlineData("1.02:05", "c", "26:05")]
        [InlineData("1.02:05", null, "1.02:05")]
        [InlineData("-7.00:15", "c", "-168:15")]
        [InlineData("-1.00:15", null, "-1.00:15")]
        public void SpansOverADayKeepTheirDays(string span, string parameter, string expected)
        {
            var converted = new TimeSpanValueConverter().Convert(TimeSpan.Parse(span, CultureInfo.InvariantCulture), typeof(string), parameter, CultureInfo.InvariantCulture);

            Assert.Equal(expected, converted);
        }
    }
}
