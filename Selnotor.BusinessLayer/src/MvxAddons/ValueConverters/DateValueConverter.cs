/*
 * Turns a DateTime into display text for bindings: the translated word for today, yesterday or
 * tomorrow, and otherwise a culture date pattern, shortened when the parameter is "short".
 */
using System;
using System.Globalization;
using MvvmCross;
using MvvmCross.Converters;
using Selnotor.DataModels.Services;
using Selnotor.Shared.Core.Extensions;

namespace Selnotor.BusinessLayer.MvxAddons.ValueConverters
{
    public sealed class DateValueConverter : MvxValueConverter<DateTime, string>
    {
        public DateValueConverter()
        {
            // Resolved once per converter instance from the MvvmCross IoC container, so the
            // service has to be registered before the converter is built.
            platformTasksService = Mvx.IoCProvider.Resolve<IPlatformTasksService>();
        }

        protected override string Convert(DateTime value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only calendar dates are compared, against local DateTime.Now: at 10 March 08:00 a
            // value of 9 March 23:59 gives the "yesterday" text, while 12 March falls through to a
            // date pattern.
            var date = value.Date;
            var currentDate = DateTime.Now.Date;

            if (date == currentDate)
            {
                return platformTasksService.Translate("today");
            }

            if (date == currentDate.AddDays(-1))
            {
                return platformTasksService.Translate("yesterday");
            }

            if (date == currentDate.AddDays(1))
            {
                return platformTasksService.Translate("tomorrow");
            }

            if (parameter is string parameterString && parameterString == "short")
            {
                return date.ToString(culture.DateTimeFormat.LongDatePatternShortened());
            }

            return date.ToString(culture.DateTimeFormat.LongDatePattern);
        }

        readonly IPlatformTasksService platformTasksService;
    }
}
