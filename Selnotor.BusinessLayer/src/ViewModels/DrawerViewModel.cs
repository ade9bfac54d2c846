/*
 * Backs the navigation drawer: it shows the logged-in user's name and a badge with the count of
 * open amendments, and it offers navigation to the main pages and logout. It listens to the user
 * service's state changes and to ResetClient and CacheDataChanged messages to refresh the name,
 * toggle the logged-in parts and update the badge. After a logout reset it opens the login page
 * with a cleared back stack and closes itself. The open amendment count is also republished as an
 * AmendmentOpenCountChanged message for other listeners.
 */
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;
using Selnotor.BusinessLayer.MvxAddons;
using Selnotor.BusinessLayer.ApplicationMessages;

namespace Selnotor.BusinessLayer.ViewModels
{
    public sealed class DrawerViewModel : MvxViewModel
    {
        /// <summary>
        /// The subscription tokens are kept in fields so that the messenger keeps delivering
        /// ResetClient and CacheDataChanged messages to this instance.
        /// </summary>
        private readonly MvxSubscriptionToken amendmentChangedActionToken;
        private readonly IAmendmentsService amendmentsService;
        private readonly IMvxMessenger messenger;
        private readonly IMvxNavigationService navigationService;
        private readonly MvxSubscriptionToken onClientResetToken;
        private readonly IPlatformInformationService platformInformationService;
        private readonly IPlatformTasksService platformTasksService;
        private readonly IUserService userService;
        /// <summary>
        /// Null rather than "0" when there are no open amendments.
        /// </summary>
        private string amendmentBadgeCount = null;

        public DrawerViewModel(
            IMvxNavigationService navigationService,
            IUserService userService,
            IMvxMessenger messenger,
            IAppSettingsService appSettingsService,
            IPlatformInformationService platformInformationService,
            IPlatformTasksService platformTasksService,
            IAmendmentsService amendmentsService)
        {
            this.navigationService = navigationService;
            this.messenger = messenger;
            this.amendmentsService = amendmentsService;
            this.userService = userService;
            this.platformInformationService = platformInformationService;
            this.platformTasksService = platformTasksService;

            this.onClientResetToken = this.messenger.SubscribeOnMainThread<ResetClient>(this.OnResetClient);
            this.amendmentChangedActionToken = this.messenger?.SubscribeOnMainThread<CacheDataChanged>(this.AmendmentChangedAction);
            this.userService.StateChanged += (sender, state) =>
            {
                // Only login and logout transitions refresh the user bindings; other states are
                // ignored.
                if (state == UserState.LoggedIn || state == UserState.LoggedOut)
                {
                    RaisePropertyChanged(() => User);
                    RaisePropertyChanged(() => Fullname);
                }
            };
        }

        public bool ShowLoggedinParts => this.userService.LoggedIn;

        public UserInformation User => this.userService.User;

        /// <summary>
        /// With no user, both names are null and the result is a single space.
        /// </summary>
        public string Fullname => $"{this.userService.User?.Forename} {this.userService.User?.Surename}";

        public string AmendmentBadgeCount
        {
            get => this.amendmentBadgeCount;
            set
            {
                this.amendmentBadgeCount = value;
                RaisePropertyChanged(() => AmendmentBadgeCount);
            }
        }

        private void AmendmentChangedAction(CacheDataChanged cacheDataChanged)
        {
            // Reacts only to change messages from the amendment repository.
            if (cacheDataChanged.Sender is DataCache.IRepository<Amendment>)
                UpdateAmendmentCount();
        }

        public void Init()
        {
            // A silent TryLogin is attempted first; the login page opens only when that also
            // fails.
            if (!this.userService.LoggedIn && !this.userService.TryLogin())
            {
                this.navigationService.Navigate<LoginViewModel>();
            }
        }

        public override void Start()
        {
            base.Start();
            // Loads the badge count once the drawer starts.
            UpdateAmendmentCount();
        }

        private void OnResetClient(ResetClient msg)
        {
            // All user-dependent bindings refresh for every reset reason, before the
            // reason-specific handling.
            RaisePropertyChanged(() => ShowLoggedinParts);
            RaisePropertyChanged(() => Fullname);
            RaisePropertyChanged(() => User);

            switch (msg.Reason)
            {
                case ResetClientReason.LoginFailed:
                    // After a failed login, only Windows navigates to the login page; other
                    // platforms stay where they are.
                    switch (this.platformInformationService.OS)
                    {
                        case PlatformOS.Windows:
                            ShowLogin();
                            return;
                        default:
                            return;
                    }
                case ResetClientReason.Logout:
                    // The login page opens with the back stack cleared, and then the drawer closes
                    // itself.
                    ShowLogin();
                    navigationService.Close(this);
                    return;
                default:
                    return;
            }
        }

        public void ShowCalendar()
        {
            this.navigationService.Navigate<CalendarViewModel>();
        }

        public void ShowAmendments()
        {
            this.navigationService.Navigate<AmendmentsViewModel>();
        }

        public void ShowMonthOverview()
        {
            this.navigationService.Navigate<MonthlyOverviewViewModel>();
        }

        public void ShowLogin()
        {
            this.navigationService.Navigate<LoginViewModel>(Navigator.ClearBackStack);
        }

        public void ShowSettings()
        {
            this.navigationService.Navigate<PreferencesViewModel>();
        }

        public void Logout()
        {
            // Runs on a background task; the logout_done toast shows only after the user service
            // has finished logging out.
            Task.Run(async () =>
            {
                // The toast service is resolved from the container at call time rather than
                // injected.
                var toastService = MvvmCross.Mvx.IoCProvider.Resolve<IToastService>();

                await userService.Logout();
                toastService.Message("logout_done");
            });
        }

        private void UpdateAmendmentCount()
        {
            Task.Run(async () =>
            {
                // When logged out, the badge and the message keep their previous state.
                if (!userService.LoggedIn)
                    return;
                var openCount = await amendmentsService.OpenCount();
                // A count of 3 shows "3", and zero shows no badge text; the same count is then
                // published for other subscribers.
                this.AmendmentBadgeCount = openCount == 0 ? null : openCount.ToString();
                messenger.Publish(new AmendmentOpenCountChanged(this, openCount));
            }).ConfigureAwait(false);
        }
    }
}
