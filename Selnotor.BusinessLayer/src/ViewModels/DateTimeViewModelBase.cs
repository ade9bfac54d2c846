/*
 * Base for view models that edit a TimeEntryNavigation target and ask the user for a date or time
 * through the platform dialog service. Both helpers return null when the dialog yields no value,
 * so callers can keep the old value on cancel.
 */
using System;
using System.Threading.Tasks;
using Selnotor.BusinessLayer.ViewModels.NavigationModels;
using Selnotor.DataModels.Services;
using Selnotor.Shared.Core.Extensions;

namespace Selnotor.BusinessLayer.ViewModels
{
    public abstract class DateTimeViewModelBase : MvvmCross.ViewModels.MvxViewModel<TimeEntryNavigation>
    {
        protected readonly IPlatformDialogService platformDialogService;

        protected DateTimeViewModelBase(IPlatformDialogService platformDialogService)
        {
            this.platformDialogService = platformDialogService;
        }

        protected async Task<DateTime?> SetDate(DateTime date)
        {
            // The picker opens on the given date with no range limit.
            var newDate = await platformDialogService.ShowDatePickerDialog(selectedDate: date, startDate: DateTime.MinValue, endDate: DateTime.MaxValue, title: "Choose a Date.");
            if (!newDate.HasValue)
                return null;

            return newDate.Value;
        }

        protected async Task<DateTime?> SetTime(DateTime time, int intervalSizeInMinutes)
        {
            var newTime = await platformDialogService.ShowTimePickerDialog(selectedTime: time, startTime: DateTime.MinValue, endTime: DateTime.MaxValue, title: "Choose a Time.");

            if (!newTime.HasValue)
                return null;

            // Only the picked time goes through NormalizeToMinutes with the interval; the time
            // shown as the initial selection is passed unchanged.
            return newTime.Value.NormalizeToMinutes(intervalSizeInMinutes);
        }
    }
}
