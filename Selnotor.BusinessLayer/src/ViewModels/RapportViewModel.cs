/*
 * Specializes the shared time-entry editor for productive entries. Productive is true, and that
 * value is passed to CreateNew for new entries. Validation uses RapportValidator, and the base
 * save and delete flows are wrapped with a toast on success. Before saving, an end time at or
 * before the start is moved forward one day.
 */
namespace Selnotor.BusinessLayer.ViewModels
{
    using FluentValidation;
    using Microsoft.Extensions.Logging;
    using MvvmCross;
    using MvvmCross.Plugin.PictureChooser;
    using System.Threading.Tasks;
    using Selnotor.BusinessLayer.Validation;
    using Selnotor.DataModels.Contexts;
    using Selnotor.DataModels.Services;
    using Selnotor.Shared.Core.Utils;

    /// <summary>
    /// View-Model for <see cref="Views.RapportView" />.
    /// </summary>
    public sealed class RapportViewModel : TimeEntryViewModelBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RapportViewModel" /> class.
        /// </summary>
        /// <param name="logProvider">
        /// The <see cref="ILoggerFactory"/> instance to use.
        /// </param>
        /// <param name="pictureChooserTask">
        /// The <see cref="IMvxPictureChooserTask"/> instance.
        /// </param>
        /// <param name="platformInformationService"></param>
        public RapportViewModel
        (
            ILoggerFactory logProvider,
            IMvxPictureChooserTask pictureChooserTask,
            MvvmCross.Navigation.IMvxNavigationService navigationService,
            IPlatformInformationService platformInformationService,
            IPlatformDialogService platformDialogService,
            ITimeEntriesService timeEntriesService,
            IPlatformTasksService tasksService)
            : base(pictureChooserTask, navigationService, platformInformationService, platformDialogService, timeEntriesService, tasksService)
        {
            // The base class declares Log without assigning it, and its SaveState and ReloadState
            // write to it, so it is set here.
            Log = logProvider.CreateLogger<RapportViewModel>();
        }

        #endregion

        /// <inheritdoc />
        public override bool Productive => true;

        /// <inheritdoc />
        protected override IValidator<ICreateOrEditTimeEntryContext> DataValidator => new RapportValidator();

        /// <inheritdoc />
        protected override async Task DeleteTimeEntry()
        {
            // Base Delete returns false when the user declines or the platform is not handled, so
            // the toast follows only a completed delete.
            if (await base.Delete())
            {
                Mvx.IoCProvider!.Resolve<IToastService>().Message("rapport_deleted");
            }
        }

        /// <inheritdoc />
        protected override async Task SaveTimeEntry()
        {
            // An end at or before the start is read as crossing midnight. For example, start 22:00
            // and end 06:00 on one date becomes end 06:00 the next day, an eight-hour span. Equal
            // times gain a full 24 hours.
            if (TimeEntryContext.TimeEntry.EndTime <= TimeEntryContext.TimeEntry.StartTime)
            {
                TimeEntryContext.TimeEntry.EndTime = TimeEntryContext.TimeEntry.EndTime.AddDays(1);
            }

            // Validation sees the adjusted end time. If it fails, Save returns false and no toast
            // is shown.
            if (await base.Save())
            {
                Mvx.IoCProvider!.Resolve<IToastService>().Message("rapport_saved");
            }
        }
    }
}
