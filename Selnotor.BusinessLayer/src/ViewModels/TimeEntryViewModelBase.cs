/*
 * Holds the shared editor logic for creating or editing one time entry, built on
 * DateTimeViewModelBase and its date and time pickers. Navigation hands in a TimeEntryNavigation
 * through Prepare. Initialize then loads the entry by id, or creates a new one for the given date,
 * and stores it in TimeEntryContext; assigning that property refreshes the dependent bindings and
 * rebuilds the image view-models on a background task. Commands edit the date, start and end,
 * attach or remove pictures through the platform image services, and run cancel, save or delete.
 * Subclasses supply the Productive flag and the validator, and implement the save and delete steps
 * by calling the protected Save and Delete here.
 */
namespace Selnotor.BusinessLayer.ViewModels
{
    // ReSharper disable ExplicitCallerInfoArgument
    using FluentValidation;
    using FluentValidation.Results;
    using Microsoft.Extensions.Logging;
    using MvvmCross;
    using MvvmCross.Commands;
    using MvvmCross.Navigation;
    using MvvmCross.Plugin.PictureChooser;
    using MvvmCross.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Selnotor.BusinessLayer.ViewModels.NavigationModels;
    using Selnotor.DataModels.Contexts;
    using Selnotor.DataModels.Models;
    using Selnotor.DataModels.Services;
    using Selnotor.Shared.Core.Extensions;
    using Selnotor.Shared.Core.Utils;

    /// <inheritdoc />
    public abstract class TimeEntryViewModelBase
        : DateTimeViewModelBase
    {
        /// <summary>
        /// The navigation service
        /// </summary>
        protected readonly IMvxNavigationService NavigationService;

        /// <summary>
        /// The platform
        /// </summary>
        protected readonly IPlatformInformationService PlatformInformationService;

        /// <summary>
        /// Platform Tasks
        /// </summary>
        private readonly IPlatformTasksService tasksService;

        /// <summary>
        /// The time entries service
        /// </summary>
        protected readonly ITimeEntriesService TimeEntriesService;

        /// <summary>
        /// The picture chooser task
        /// </summary>
        protected readonly IMvxPictureChooserTask PictureChooserTask;

        /// <summary>
        /// Like the other command fields, this is filled on first read of its property through ??=
        /// and reused afterwards, so a binding always gets the same command instance.
        /// </summary>
        private MvxAsyncCommand deleteCmd;

        /// <summary>
        /// UpdateImageList replaces the whole list rather than editing it, so one property-change
        /// notification is enough for the view to rebind.
        /// </summary>
        private List<TimeEntryImageViewModel> images;

        /// <summary>
        /// The nav object
        /// </summary>
        private TimeEntryNavigation navObj;

        /// <summary>
        /// The remove picture command
        /// </summary>
        private MvxAsyncCommand<Guid> removePictureCmd;

        private MvxAsyncCommand saveCmd;
        private MvxAsyncCommand cancelCmd;
        private ICommand setDateCmd;
        private ICommand setFromTimeCmd;
        private ICommand setToTimeCmd;
        private ICommand showWorkingTimeInformation;

        /// <summary>
        /// The time entry context
        /// </summary>
        private ICreateOrEditTimeEntryContext timeEntryContext;

        /// <summary>
        /// The validation result backing field
        /// </summary>
        private ValidationResult validationResult;

        /// <summary>
        /// The logger
        /// </summary>
        protected ILogger Log;

        /// <summary>
        /// Both picture commands are synchronous; the work they start finishes later inside the
        /// image service callbacks.
        /// </summary>
        private MvxCommand choosePictureCmd;
        private MvxCommand takePictureCmd;

        /// <summary>
        /// Gets a value indicating whether this instance is active.
        /// </summary>
        /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
        public abstract bool Productive { get; }

        /// <summary>
        /// Gets the data validator.
        /// </summary>
        /// <value>The data validator.</value>
        protected abstract IValidator<ICreateOrEditTimeEntryContext> DataValidator { get; }

        /// <summary>
        /// Deletes the time entry.
        /// </summary>
        protected abstract Task DeleteTimeEntry();

        /// <summary>
        /// Saves the time entry.
        /// </summary>
        protected abstract Task SaveTimeEntry();

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeEntryViewModelBase" /> class.
        /// </summary>
        /// <param name="pictureChooserTask">The picture chooser task.</param>
        /// <param name="navigationService"></param>
        /// <param name="platformInformationService"></param>
        /// <param name="platformDialogService"></param>
        /// <param name="timeEntriesService"></param>
        /// <param name="tasksService"></param>
        protected TimeEntryViewModelBase(
            IMvxPictureChooserTask pictureChooserTask,
            IMvxNavigationService navigationService,
            IPlatformInformationService platformInformationService,
            IPlatformDialogService platformDialogService,
            ITimeEntriesService timeEntriesService,
            IPlatformTasksService tasksService)
            : base(platformDialogService)
        {
            this.PictureChooserTask = pictureChooserTask;
            this.NavigationService = navigationService;
            this.TimeEntriesService = timeEntriesService;
            this.tasksService = tasksService;
            this.PlatformInformationService = platformInformationService;
        }

        #endregion

        /// <summary>
        /// Gets the images.
        /// </summary>
        /// <value>The images.</value>
        public List<TimeEntryImageViewModel> Images
        {
            get => this.images;
            private set
            {
                this.images = value;
                // Only UpdateImageList assigns this, and it does so on the main thread, so the
                // notification is raised there.
                this.RaisePropertyChanged(() => this.Images);
            }
        }

        /// <summary>
        /// Gets or sets the time entry.
        /// </summary>
        /// <value>The time entry.</value>
        public ICreateOrEditTimeEntryContext TimeEntryContext
        {
            get => this.timeEntryContext;
            set
            {
                this.timeEntryContext = value;
                this.RaisePropertyChanged(() => this.TimeEntryContext);
                // OptionalBreaksAsCsl is computed from the context and has no setter of its own,
                // so it is re-raised whenever the context is replaced.
                this.RaisePropertyChanged(() => this.OptionalBreaksAsCsl);
                // The image list is rebuilt off the calling thread, so the setter returns before
                // Images changes. Assigning null still runs the rebuild and yields an empty list.
                Task.Run(() => { this.UpdateImageList(); });
            }
        }

        /// <summary>
        /// Gets or sets the validation result.
        /// </summary>
        /// <value>The validation result.</value>
        public ValidationResult ValidationResult
        {
            get => this.validationResult;
            set
            {
                this.validationResult = value;
                // Save sets this on every attempt, so errors appear after a failed save and are
                // replaced after a passing one.
                this.RaisePropertyChanged(() => this.ValidationResult);
            }
        }

        /// <summary>
        /// Gets the show working time information command.
        /// </summary>
        /// <value>The show working time information command.</value>
        public ICommand ShowWorkingTimeInformationCmd => this.showWorkingTimeInformation ??= new MvxCommand(() =>
        {
            // The translated text is used as a composite format string; a {0} placeholder in it
            // receives the list of clock-in/out lines built below.
            var message = this.tasksService.Translate("rapport_workingtime_information_text");

            if (this.TimeEntryContext.SelectedDayWorkingTime != null)
            {
                // Entries are listed in ascending order of their From value, whatever order the
                // day's definition stores them in.
                var items = this.TimeEntryContext.SelectedDayWorkingTime.ClockInOuts.OrderBy(cio => cio.From);
                var sb = new StringBuilder();

                foreach (var clockInOut in items)
                {
                    var workingTime = clockInOut.ToString()!;
                    // Each entry keeps its own ToString layout, but every occurrence of its type's
                    // name in that text is swapped for the translated label of the type.
                    workingTime = workingTime.Replace(clockInOut.Type.ToString(), this.tasksService.Translate(clockInOut.Type.GetTranslationKey()));
                    sb.AppendLine(workingTime);
                }

                // The builder is formatted through its ToString. Because AppendLine is used, every
                // line, including the last, ends with a newline.
                message = string.Format(message, sb);
            }
            else
            {
                // With no working time defined for the selected day, the message becomes this key
                // instead of the formatted text.
                message = "rapport_workingtime_information_none_defined";
            }

            this.platformDialogService.ShowInformation("rapport_workingtime_information_title", message);
        });

        /// <summary>
        /// Gets the set date command.
        /// </summary>
        /// <value>The set date command.</value>
        public ICommand SetDateCmd => this.setDateCmd ??= new MvxAsyncCommand(async () =>
        {
            // SetDate yields null when no date is chosen. The current start date is then kept, and
            // the lines below only rebuild the same times.
            var newDate = await this.SetDate(this.TimeEntryContext.TimeEntry.StartTime);
            var date = newDate ?? this.TimeEntryContext.TimeEntry.StartTime.Date;
            // Both ends are moved onto the chosen date and keep their time of day. For example,
            // start 22:00 with end 06:00 the next day, moved to date D, becomes D 22:00 and D
            // 06:00. The end now lies before the start until a subclass such as RapportViewModel
            // moves it forward on save.
            this.TimeEntryContext.TimeEntry.StartTime = date.AddSeconds(this.TimeEntryContext.TimeEntry.StartTime.TimeOfDay.TotalSeconds);
            this.TimeEntryContext.TimeEntry.EndTime = date.AddSeconds(this.TimeEntryContext.TimeEntry.EndTime.TimeOfDay.TotalSeconds);
            // Re-raised so the view re-reads the break text once the date has changed.
            await this.RaisePropertyChanged(() => this.OptionalBreaksAsCsl);
        });

        /// <summary>
        /// Gets the set from time command.
        /// </summary>
        /// <value>The set from time command.</value>
        public ICommand SetFromTimeCmd => this.setFromTimeCmd ??= new MvxAsyncCommand(async () =>
        {
            // The company's ClockInOutTimeSlice is handed to the picker, which requires
            // SelectedJob, its Company and Settings to be present. A null result keeps the current
            // start.
            this.TimeEntryContext.TimeEntry.StartTime = await this.SetTime(this.TimeEntryContext.TimeEntry.StartTime, this.timeEntryContext.SelectedJob.Company.Settings.ClockInOutTimeSlice) ?? this.TimeEntryContext.TimeEntry.StartTime;
        });

        /// <summary>
        /// Gets the set to time command.
        /// </summary>
        /// <value>The set to time command.</value>
        public ICommand SetToTimeCmd => this.setToTimeCmd ??= new MvxAsyncCommand(async () =>
        {
            var time = await this.SetTime(this.TimeEntryContext.TimeEntry.EndTime, this.timeEntryContext.SelectedJob.Company.Settings.ClockInOutTimeSlice);

            // A chosen end earlier than the start is taken as the next day. For example, start
            // 22:00 and a chosen 06:00 on the same date gives 06:00 the next day. An end equal to
            // the start is left as is here.
            if (time != null && time < this.TimeEntryContext.TimeEntry.StartTime)
            {
                time = time.Value.AddDays(1);
            }

            // A null result, meaning nothing was chosen, keeps the current end time.
            this.TimeEntryContext.TimeEntry.EndTime = time ?? this.TimeEntryContext.TimeEntry.EndTime;
        });

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>The cancel command.</value>
        public ICommand CancelCmd => this.cancelCmd ??= new MvxAsyncCommand(this.Cancel);

        /// <summary>
        /// Gets the save command.
        /// </summary>
        /// <value>
        /// The save command.
        /// </value>
        public ICommand SaveCmd => this.saveCmd ??= new MvxAsyncCommand(this.SaveTimeEntry);

        /// <summary>
        /// Gets the delete command.
        /// </summary>
        /// <value>The delete command.</value>
        public ICommand DeleteCmd => this.deleteCmd ??= new MvxAsyncCommand(this.DeleteTimeEntry);

        /// <summary>
        /// Gets the choose picture command.
        /// </summary>
        /// <value>The choose picture command.</value>
        public ICommand ChoosePictureCmd => this.choosePictureCmd ??= new MvxCommand(this.ChoosePicture);

        /// <summary>
        /// Gets the take picture command.
        /// </summary>
        /// <value>The take picture command.</value>
        public ICommand TakePictureCmd => this.takePictureCmd ??= new MvxCommand(this.TakePicture);

        /// <summary>
        /// Gets the remove picture command.
        /// </summary>
        /// <value>The remove picture command.</value>
        public ICommand RemovePictureCmd => this.removePictureCmd ??= new MvxAsyncCommand<Guid>(this.RemovePicture);

        /// <summary>
        /// Gets the working times as comma separated string.
        /// </summary>
        /// <value>The working times as CSL.</value>
        public string OptionalBreaksAsCsl
        {
            get
            {
                // Empty when there is no context or no working time for the selected day, even if
                // OptionalBreaks holds items.
                if (this.TimeEntryContext?.SelectedDayWorkingTime == null)
                {
                    return string.Empty;
                }

                var sb = new StringBuilder();

                foreach (var item in this.timeEntryContext.OptionalBreaks)
                {
                    // A break with its own description shows that text; otherwise its type's
                    // translated label is used.
                    sb.Append(string.IsNullOrEmpty(item.Description) ? this.tasksService.Translate(item.Type.GetTranslationKey()) : item.Description);
                    sb.Append(", ");
                }

                // Trims the trailing separator. Breaks A and B build "A, B, ", which becomes "A,
                // B". With no breaks the builder is empty and nothing is removed.
                if (sb.Length > 2)
                {
                    sb.Remove(sb.Length - 2, 2);
                }

                return sb.ToString();
            }
        }

        /// <inheritdoc />
        public override void Prepare(TimeEntryNavigation parameter)
        {
            // In the MvvmCross lifecycle Prepare runs before Initialize, so the parameter is only
            // stored here and consumed there.
            this.navObj = parameter;
        }

        /// <inheritdoc />
        public override async Task Initialize()
        {
            await base.Initialize();

            // Without a navigation parameter no context is loaded, and TimeEntryContext stays
            // null.
            if (this.navObj == null)
            {
                return;
            }

            // A non-empty Guid means an existing entry is edited; otherwise a new one is created
            // for the given date.
            if (this.navObj.Guid != Guid.Empty)
            {
                this.TimeEntryContext = await this.TimeEntriesService.GetById(this.navObj.Guid);
            }
            else
            {
                // With neither a Guid nor a date, the view model is left without a context.
                if (this.navObj.Date == default)
                {
                    return;
                }

                // A date more than 100 years after today is replaced by today; for example, a year
                // 9999 value becomes DateTime.Today. Any earlier date, including a past one, is
                // used as given.
                var date = this.navObj.Date > DateTime.Today.AddYears(100) ? DateTime.Today : this.navObj.Date;
                this.TimeEntryContext = await this.TimeEntriesService.CreateNew(date, this.Productive);
            }
        }

        /// <summary>
        /// Reloads the state of the view model.
        /// </summary>
        /// <param name="savedState">The saved state.</param>
        public void ReloadState(SavedState savedState)
        {
            // Only logs. Nothing is restored, and Log must already have been assigned by the
            // derived class.
            this.Log.LogInformation("Reloading VM state.");
        }

        /// <summary>
        /// Saves the state of the view model.
        /// </summary>
        /// <returns>The saved state.</returns>
        public SavedState SaveState()
        {
            this.Log.LogInformation("Saving VM state.");

            // No state is captured, so every call returns an empty SavedState.
            return new SavedState();
        }

        /// <summary>
        /// Chooses the picture.
        /// </summary>
        protected void ChoosePicture()
        {
            // The same id goes to the picker and, once bytes arrive, to IImageService.Add, so the
            // picker request and the stored file share it.
            var imageId = GuidCombGenerator.Generate();

            var imageService = Mvx.IoCProvider!.Resolve<IPlatformImageService>();
            imageService.StartChoosePicture
            (
                imageId,
                async (bytes, format) =>
                {
                    // A null byte array ends the callback with no progress dialog and no change to
                    // the entry.
                    if (bytes == null)
                    {
                        return;
                    }

                    // The dialog service reports its close action through the callback. It is
                    // captured here so the dialog can be dismissed after saving; if the callback
                    // has not run by then, closeProgress stays null and nothing is closed.
                    Action closeProgress = null;
                    this.platformDialogService.ShowProgressDialog("timeentry_saveimage", (aProgress, aClose) => { closeProgress = aClose; });

                    var imgService = Mvx.IoCProvider!.Resolve<IImageService>();
                    var fileInfo = await imgService.Add(imageId, bytes, format);
                    // Only the in-memory entry gains the file information here;
                    // TimeEntriesService.Save receives the entry later.
                    this.TimeEntryContext.TimeEntry.Images.Add(fileInfo);

                    // Called directly rather than through the context setter, so the list is
                    // rebuilt on this callback's thread and Images is assigned on the main thread.
                    this.UpdateImageList();
                    closeProgress?.Invoke();
                }
            );
        }

        /// <summary>
        /// Takes the picture.
        /// </summary>
        protected void TakePicture()
        {
            // Follows the same flow as ChoosePicture, with StartTakePicture in place of
            // StartChoosePicture.
            var imageId = GuidCombGenerator.Generate();
            var imageService = Mvx.IoCProvider!.Resolve<IPlatformImageService>();
            imageService.StartTakePicture
            (
                imageId,
                async (bytes, format) =>
                {
                    if (bytes == null)
                    {
                        return;
                    }

                    Action closeProgress = null;
                    this.platformDialogService.ShowProgressDialog("timeentry_saveimage", (aProgress, aClose) => { closeProgress = aClose; });

                    var imgService = Mvx.IoCProvider!.Resolve<IImageService>();
                    var fileInfo = await imgService.Add(imageId, bytes, format);
                    this.TimeEntryContext.TimeEntry.Images.Add(fileInfo);

                    this.UpdateImageList();
                    closeProgress?.Invoke();
                }
            );
        }

        /// <summary>
        /// Removes the picture.
        /// </summary>
        /// <param name="id">The identifier.</param>
        protected async Task RemovePicture(Guid id)
        {
            var imageService = Mvx.IoCProvider!.Resolve<IImageService>();
            // The OS decides whether the user is asked first and whether a progress dialog is
            // shown.
            var platform = this.PlatformInformationService.OS;

            switch (platform)
            {
                case PlatformOS.Android:
                case PlatformOS.iOS:
                {
                    // Mobile platforms ask for confirmation and show progress; Windows removes the
                    // image directly.
                    if (await Mvx.IoCProvider!.Resolve<IPlatformDialogService>()
                        .ShowQuestion("rapport_delete_image_dialog_title", "rapport_delete_image_dialog_question")
                        == PlatformDialogAnswer.Yes
                       )
                    {
                        Action closeProgress = null;
                        this.platformDialogService.ShowProgressDialog("timeentry_deletingdata", (aProgress, aClose) => { closeProgress = aClose; });

                        // SingleOrDefault throws if two images share the id. A missing id is
                        // tolerated, and the stored image is still deleted by id below.
                        var image = this.TimeEntryContext.TimeEntry.Images.SingleOrDefault(information => information.Id == id);

                        if (image != null)
                        {
                            this.TimeEntryContext.TimeEntry.Images.Remove(image);
                        }

                        await imageService.Delete(id);

                        // Rebuilds the image view-models so the removed picture leaves the view.
                        this.UpdateImageList();
                        closeProgress?.Invoke();
                    }
                }
                    break;
                case PlatformOS.Windows:
                {
                    var image = this.TimeEntryContext.TimeEntry.Images.SingleOrDefault(information => information.Id == id);

                    if (image != null)
                    {
                        this.TimeEntryContext.TimeEntry.Images.Remove(image);
                    }

                    await imageService.Delete(id);

                    // The image is deleted without confirmation or progress dialog.
                    this.UpdateImageList();
                }

                    break;
                default:
                    // Any other OS value throws here, whereas Delete returns false for it.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Cancels this instance.
        /// </summary>
        protected async Task Cancel()
        {
            // Closes without validating or saving; changes already made to TimeEntryContext are
            // not undone here.
            await this.NavigationService.Close(this);
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        protected async Task<bool> Save()
        {
            var result = false;

            // Every run replaces ValidationResult, and nothing is saved or closed unless it is
            // valid.
            this.ValidationResult = await this.DataValidator.ValidateAsync(this.TimeEntryContext);
            if (this.ValidationResult.IsValid)
            {
                // Only the TimeEntry is passed to the service, not the whole context.
                await this.TimeEntriesService.Save(this.TimeEntryContext.TimeEntry);

                result = true;
                // The view closes only after the save completes. If the service throws, the
                // exception propagates and the view stays open.
                await this.NavigationService.Close(this);
            }

            return result;
        }

        /// <summary>
        /// Deletes this instance.
        /// </summary>
        protected async Task<bool> Delete()
        {
            var platform = this.PlatformInformationService.OS;

            switch (platform)
            {
                case PlatformOS.Android:
                case PlatformOS.iOS:
                    if (await Mvx.IoCProvider.Resolve<IPlatformDialogService>().ShowQuestion("rapport_delete_dialog_title", "rapport_delete_dialog_question")
                        == PlatformDialogAnswer.Yes
                       )
                    {
                        Action closeProgress = null;
                        this.platformDialogService.ShowProgressDialog("timeentry_deletingdata", (aProgress, aClose) => { closeProgress = aClose; });

                        // The progress dialog stays up across the delete and is closed before
                        // navigating away.
                        await this.TimeEntriesService.Delete(this.TimeEntryContext.TimeEntry);

                        closeProgress?.Invoke();
                        await this.NavigationService.Close(this);
                        return true;
                    }

                    // Declining leaves the entry untouched and the view open.
                    return false;

                case PlatformOS.Windows:
                    // Windows deletes straight away, with no question and no progress dialog.
                    await this.TimeEntriesService.Delete(this.TimeEntryContext.TimeEntry);

                    await this.NavigationService.Close(this);
                    return true;

                default:
                    // Other platforms delete nothing and return false, so a subclass's success
                    // handling does not run.
                    return false;
            }
        }

        /// <summary>
        /// Updates the image list.
        /// </summary>
        protected void UpdateImageList()
        {
            // A new list is built each time, so the bound Images is swapped rather than changed in
            // place.
            var imagesList = new List<TimeEntryImageViewModel>();

            // With no context the result is an empty list, not null.
            if (this.TimeEntryContext != null)
            {
                // Parallel.ForEach adds items in no fixed order, so Images need not follow the
                // order of TimeEntry.Images. The lock serializes List.Add, which is not
                // thread-safe.
                Parallel.ForEach
                (
                    this.timeEntryContext.TimeEntry.Images, image =>
                    {
                        var model = new TimeEntryImageViewModel(this, image);

                        lock (imagesList)
                        {
                            imagesList.Add(model);
                        }
                    }
                );
            }

            // Assigned on the main thread so the property-change notification reaches the bound
            // view there.
            this.InvokeOnMainThread(() => this.Images = imagesList);
        }

        /// <summary>
        /// Represents state of the view model
        /// </summary>
        public class SavedState
        {
        }
    }
}
