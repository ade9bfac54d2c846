/*
 * Edits an absence, a non-productive time entry, on top of TimeEntryViewModelBase. It supplies
 * AbsenceValidator for validation and two commands that change only the calendar day of the start
 * and end times. Its save and delete overrides show a toast after the base operation succeeds.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using FluentValidation;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.PictureChooser;
using Selnotor.BusinessLayer.Validation;
using Selnotor.DataModels.Contexts;
using Selnotor.DataModels.Services;

namespace Selnotor.BusinessLayer.ViewModels
{
    public sealed class AbsenceViewModel : TimeEntryViewModelBase
    {
        private ICommand setFromDateCmd;
        private ICommand setToDateCmd;

        public AbsenceViewModel(
            ILoggerFactory logProvider,
            IMvxPictureChooserTask pictureChooserTask,
            IMvxNavigationService navigationService,
            IPlatformInformationService platformInformationService,
            IPlatformDialogService platformDialogService,
            ITimeEntriesService timeEntriesService,
            IPlatformTasksService tasksService
        )
            : base(pictureChooserTask, navigationService, platformInformationService,
                platformDialogService, timeEntriesService, tasksService)
        {
            Log = logProvider.CreateLogger<AbsenceViewModel>();
        }

        /// <summary>
        /// Created once on first access. The picked day replaces the date and the time of day is
        /// kept, so a start at 08:30 and a picked day D give D at 08:30. If SetDate returns null,
        /// the current start date is used and the value stays the same.
        /// </summary>
        public ICommand SetFromDateCmd => setFromDateCmd ?? (setFromDateCmd =
            new MvxAsyncCommand(async () =>
            {
                DateTime date = await SetDate(TimeEntryContext.TimeEntry.StartTime) ?? TimeEntryContext.TimeEntry.StartTime.Date;
                TimeEntryContext.TimeEntry.StartTime = date.AddSeconds(
                    TimeEntryContext.TimeEntry.StartTime.TimeOfDay.TotalSeconds);
            }));

        /// <summary>
        /// Same rule for the end time: a null result keeps the current end date, and the time of
        /// day is added back in seconds.
        /// </summary>
        public ICommand SetToDateCmd => setToDateCmd ?? (setToDateCmd =
            new MvxAsyncCommand(async () =>
            {
                DateTime date = await SetDate(TimeEntryContext.TimeEntry.EndTime) ?? TimeEntryContext.TimeEntry.EndTime.Date;

                TimeEntryContext.TimeEntry.EndTime = date.AddSeconds(
                    TimeEntryContext.TimeEntry.EndTime.TimeOfDay.TotalSeconds);
            }));

        /// <summary>
        /// Marks entries edited here as non-productive.
        /// </summary>
        public override bool Productive => false;

        /// <summary>
        /// A new AbsenceValidator is created on each access.
        /// </summary>
        protected override IValidator<ICreateOrEditTimeEntryContext> DataValidator => new AbsenceValidator();

        protected override async Task DeleteTimeEntry()
        {
            // No toast appears when Delete returns false.
            bool delete = await Delete();
            if(delete)
            {
                Mvx.IoCProvider.Resolve<IToastService>().Message("absence_deleted");
            }
        }

        protected override async Task SaveTimeEntry()
        {
            // No toast appears when Save returns false.
            bool save = await Save();

            if(save)
            {
                Mvx.IoCProvider.Resolve<IToastService>().Message("absence_saved");
            }
        }
    }
}
