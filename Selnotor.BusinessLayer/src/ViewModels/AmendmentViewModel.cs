/*
 * Presents one amendment beside the time entry it would change, and lets the user accept or reject
 * it. Prepare stores the Guid, and Initialize loads the amendment and builds four child view
 * models from it: the current entry, a suggested entry made by copying the current one and
 * overlaying the amendment's values, and the original and new value views. Accept and reject set
 * Status and save through the amendments service, and on Android and iOS they replace this screen
 * with the amendments list. On Windows, rejecting goes to AmendmentRejectViewModel instead of the
 * note dialog. The toast service is resolved from the container each time a result is shown.
 */
using AutoMapper;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Selnotor.BusinessLayer.MvxAddons;
using Selnotor.BusinessLayer.ViewModels.NavigationModels;
using Selnotor.DataModels.DialogModels;
using Selnotor.DataModels.Extensions;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;
using Selnotor.Shared.Core.Utils;

namespace Selnotor.BusinessLayer.ViewModels
{
    public sealed class AmendmentViewModel : MvxViewModel<GuidNavigation>
    {
        readonly IAmendmentsService amendmentsService;
        private readonly IMvxNavigationService navigationService;
        readonly IPlatformDialogService platformDialogService;
        readonly IPlatformInformationService platformInformationService;
        readonly IPlatformTasksService tasksService;
        readonly IUserService userService;
        private Amendment amendment;
        private GuidNavigation navObj;
        private AmendmentNewViewModel newValue;
        private AmendmentOriginalViewModel originalValue;
        private TimeEntryViewModel suggestedTimeEntryVM;
        private TimeEntryViewModel timeEntryVM;
        private IMapper mapper;

        public AmendmentViewModel(
            IMapper mapper,
            IMvxNavigationService navigationService,
            IAmendmentsService amendmentsService,
            IPlatformDialogService platformDialogService,
            IUserService userService,
            IPlatformInformationService platformInformationService,
            IPlatformTasksService tasksService)
        {
            this.navigationService = navigationService;
            this.amendmentsService = amendmentsService;
            this.platformDialogService = platformDialogService;
            this.platformInformationService = platformInformationService;
            this.tasksService = tasksService;
            this.userService = userService;
            this.mapper = mapper;
        }

        public Amendment Amendment
        {
            get { return amendment; }
            set
            {
                amendment = value;
                RaisePropertyChanged(() => Amendment);

                // Messages is derived from Amendment, so its change is raised here too; otherwise
                // bound message lists would keep showing the previous amendment's messages.
                RaisePropertyChanged(() => Messages);
            }
        }

        /// <summary>
        /// Null while Amendment is null, for example when loading found nothing.
        /// </summary>
        public List<AmendmentMessage> Messages
        {
            get { return Amendment?.Messages; }
        }

        public AmendmentOriginalViewModel OriginalValue
        {
            get { return originalValue; }
            set
            {
                originalValue = value;
                RaisePropertyChanged(() => OriginalValue);
            }
        }

        public AmendmentNewViewModel NewValue
        {
            get { return newValue; }
            set
            {
                newValue = value;
                RaisePropertyChanged(() => NewValue);
            }
        }

        public TimeEntryViewModel TimeEntryVM
        {
            get { return timeEntryVM; }
            private set
            {
                timeEntryVM = value;
                RaisePropertyChanged(nameof(TimeEntryVM));
            }
        }

        public TimeEntryViewModel SuggestedTimeEntryVM
        {
            get { return suggestedTimeEntryVM; }
            private set
            {
                suggestedTimeEntryVM = value;
                RaisePropertyChanged(nameof(SuggestedTimeEntryVM));
            }
        }

        public ICommand AcceptCmd => new MvxAsyncCommand(async () => await Accept());

        /// <summary>
        /// iOS and Android reject here through a note dialog. Windows navigates to the separate
        /// reject screen for the same amendment Id, and any other OS value throws
        /// ArgumentOutOfRangeException. Like AcceptCmd, a new command is built on each read.
        /// </summary>
        public ICommand RejectCmd => new MvxAsyncCommand(async () =>
        {
            switch (platformInformationService.OS)
            {
                case PlatformOS.iOS:
                case PlatformOS.Android:
                    await Reject();
                    break;
                case PlatformOS.Windows:
                    await navigationService.Navigate<AmendmentRejectViewModel, GuidNavigation>(new GuidNavigation() { Guid = amendment.Id });
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        });

        /// <summary>
        /// StartTime and EndTime describe the current time entry, while the New variants describe
        /// the amendment's proposed times. Both use the current culture's general date and time
        /// format.
        /// </summary>
        public string StartTime => Amendment.TimeEntry.StartTime.ToString("g");
        public string StartTimeNew => Amendment.StartTime.ToString("g");

        /// <summary>
        /// The end shows only the time when it falls on the same calendar day as the start, and the
        /// date plus time otherwise. For example, 08:00 to 16:30 on one day gives just the short
        /// time of 16:30, while an entry ending past midnight shows the full date.
        /// </summary>
        public string EndTime =>
            Amendment.TimeEntry.StartTime.Date == Amendment.TimeEntry.EndTime.Date
                ? Amendment.TimeEntry.EndTime.ToString("t")
                : Amendment.TimeEntry.EndTime.ToString("g");

        public string EndTimeNew => Amendment.StartTime.Date == Amendment.EndTime.Date
                ? Amendment.EndTime.ToString("t")
                : Amendment.EndTime.ToString("g");

        public override void Prepare(GuidNavigation parameter)
        {
            navObj = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // With no navigation parameter the child view models are cleared and no lookup is
            // made.
            if (navObj == null)
            {
                TimeEntryVM = null;
                SuggestedTimeEntryVM = null;
                OriginalValue = null;
                NewValue = null;
                return;
            }

            Amendment = await amendmentsService.Get(navObj.Guid);

            // A missing amendment leaves all four child view models null, the same as having no
            // parameter.
            if (Amendment != null)
            {
                TimeEntryVM = new TimeEntryViewModel(Amendment.TimeEntry);
                SuggestedTimeEntryVM = new TimeEntryViewModel(ConstructSuggested(Amendment));
                OriginalValue = new AmendmentOriginalViewModel(Amendment);
                NewValue = new AmendmentNewViewModel(Amendment);
            }
            else
            {
                TimeEntryVM = null;
                SuggestedTimeEntryVM = null;
                OriginalValue = null;
                NewValue = null;
            }
        }

        private TimeEntry ConstructSuggested(Amendment obj)
        {
            var suggested = new TimeEntry();
            // AutoMapper fills a fresh TimeEntry from the current one, so the overlay below does
            // not change the amendment's own time entry.
            mapper.Map(obj.TimeEntry, suggested);

            suggested.Costcenter = obj.Costcenter;
            suggested.SubCostcenter = obj.SubCostcenter;
            suggested.StartTime = obj.StartTime;
            suggested.EndTime = obj.EndTime;
            suggested.Type = obj.TimeEntryType;
            suggested.UseOptionalBreaks = obj.UseOptionalBreaks;
            // Job is taken from the current time entry, not from the amendment.
            suggested.Job = obj.TimeEntry.Job;

            // This is called after every field is overlaid, so anything it computes uses the
            // suggested times rather than the mapped originals.
            suggested.UpdateDuration();

            return suggested;
        }

        private async Task Accept()
        {
            // Only the mobile platforms ask for confirmation, and any answer other than No goes on
            // to accept.
            if (platformInformationService.OS == PlatformOS.Android ||
                platformInformationService.OS == PlatformOS.iOS)
            {
                var result = await platformDialogService.ShowQuestion("amendment_accept_dialog_title", "amendment_accept_dialog_question");
                if (result == PlatformDialogAnswer.No)
                {
                    return;
                }
            }

            // Status is set only after any mobile confirmation, so answering No leaves the
            // amendment untouched.
            Amendment.Status = AmendmentStatus.Accepted;

            await amendmentsService.Save(Amendment);

            // On mobile the amendments list is opened with the Navigator.RemoveLastFromBackStack
            // option, and this view model is then closed. On Windows the app stays on this screen.
            if (platformInformationService.OS == PlatformOS.Android ||
                platformInformationService.OS == PlatformOS.iOS)
            {
                await navigationService.Navigate<AmendmentsViewModel>(Navigator.RemoveLastFromBackStack);
                await navigationService.Close(this);
            }

            // The toast is shown on every platform, after the save has completed.
            var toastService = Mvx.IoCProvider.Resolve<IToastService>();
            toastService.Message("amendment_accepted_message");
        }

        private async Task Reject()
        {
            // Cancelling this first dialog ends the rejection with nothing changed.
            var result = await platformDialogService.ShowNoteDialog();
            if (result.Canceled) return;

            // The message is built before the note is known. Its Text is filled in by whichever
            // dialog below returns a non-blank note, and its Date is in UTC.
            var newMessage = new AmendmentMessage
            {
                Id = GuidCombGenerator.Generate(),
                Date = DateTime.UtcNow,
                User = new UserInfo
                {
                    Username = userService.User.Username,
                    DisplayName = userService.User.Username,
                    LastModified = DateTime.MinValue,
                    UserType = UserType.CompanyAdmin
                },
                Direction = MessageDirection.UserToController,
            };

            // A rejection note is required. The dialog is reopened in its required mode until
            // non-blank text is entered or the user cancels. Cancelling returns before anything is
            // saved, and before Status is set to Rejected.
            if (string.IsNullOrWhiteSpace(result.Note))
            {
                bool finished = false;
                while (!finished)
                {
                    var newResult = await platformDialogService.ShowNoteDialog(true);
                    if (newResult.Canceled) return;

                    if (!string.IsNullOrWhiteSpace(newResult.Note))
                    {
                        newMessage.Text = newResult.Note;
                        finished = true;
                    }
                }
            }
            else
            {
                newMessage.Text = result.Note;
            }

            // Status changes only once a note is in hand, and the message is appended first so
            // that the same Save call receives both.
            Amendment.Status = AmendmentStatus.Rejected;
            Amendment.Messages.Add(newMessage);

            await amendmentsService.Save(Amendment);

            if (platformInformationService.OS == PlatformOS.Android ||
                platformInformationService.OS == PlatformOS.iOS)
            {
                await navigationService.Navigate<AmendmentsViewModel>(Navigator.RemoveLastFromBackStack);
                await navigationService.Close(this);
            }

            // This follows the same closing sequence as Accept, then shows the rejected toast.
            var toastService = Mvx.IoCProvider.Resolve<IToastService>();
            toastService.Message("amendment_rejected_message");

        }
    }
}
