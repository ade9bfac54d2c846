/*
 * Shows one amendment, looked up by the Guid given at navigation, and rejects it with a note the
 * user types into RejectMessage. MvvmCross calls Prepare before Initialize, so the Guid is stored
 * first and the lookup runs afterwards. The reject command then changes the loaded Amendment in
 * place, appends the note as a message and saves it through the amendments service.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Selnotor.BusinessLayer.ViewModels.NavigationModels;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;
using Selnotor.Shared.Core.Utils;

namespace Selnotor.BusinessLayer.ViewModels
{
    public sealed class AmendmentRejectViewModel : MvxViewModel<GuidNavigation>
    {
        readonly IAmendmentsService amendmentsService;
        private readonly IToastService toastService;
        private readonly IUserService userService;

        private GuidNavigation navObj;
        private Amendment amendment;

        public AmendmentRejectViewModel(
            IToastService toastService,
            IAmendmentsService amendmentsService,
            IUserService userService)
        {
            this.toastService = toastService;
            this.amendmentsService = amendmentsService;
            this.userService = userService;
        }

        public Amendment Amendment
        {
            get { return amendment; }
            set
            {
                amendment = value;
                RaisePropertyChanged(() => Amendment);
            }
        }

        public string RejectMessage { get; set; }

        /// <summary>
        /// Each read of this property builds a new command that runs Reject.
        /// </summary>
        public ICommand RejectCmd => new MvxAsyncCommand(async () => await Reject());

        public override async Task Initialize()
        {
            await base.Initialize();

            // Without a navigation parameter nothing is loaded and Amendment keeps its default
            // value.
            if (navObj == null)
            {
                return;
            }

            Amendment = await amendmentsService.Get(navObj.Guid);
        }

        public override void Prepare(GuidNavigation parameter)
        {
            this.navObj = parameter;
        }

        private async Task Reject()
        {
            Amendment.Status = AmendmentStatus.Rejected;

            // The note is stamped with the local clock time, with its Kind set to Unspecified, and
            // is sent from the current user towards the controller. RejectMessage is used as
            // typed, with no blank check on this path.
            var message = new AmendmentMessage
            {
                Id = GuidCombGenerator.Generate(),
                Date = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified),
                User = new UserInfo {
                    Username = userService.User.Username,
                    DisplayName = userService.User.Username,
                    LastModified = DateTime.MinValue,
                    UserType = UserType.Normal
                },
                Direction = MessageDirection.UserToController,
                Text = RejectMessage
            };

            Amendment.Messages.Add(message);

            await amendmentsService.Save(Amendment);
            toastService.Message("Amendment Rejected");
        }
    }
}
