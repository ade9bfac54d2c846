/*
 * Lists the open amendments and opens the detail view for the one the user picks. The list is
 * loaded in the background when the view model starts. It is loaded again whenever the data cache
 * reports a change from an amendment repository. Each load replaces the whole bound list on the
 * main thread.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Selnotor.BusinessLayer.ApplicationMessages;
using Selnotor.BusinessLayer.ViewModels.NavigationModels;
using Selnotor.DataCache;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;

namespace Selnotor.BusinessLayer.ViewModels
{
    public sealed class AmendmentsViewModel : MvxViewModel
    {
        /// <summary>
        /// The messenger holds subscriptions weakly, so this token must stay referenced for
        /// AmendmentChangedAction to keep receiving events. It is null when no messenger is
        /// supplied.
        /// </summary>
        readonly MvxSubscriptionToken amendmentChangedActionToken;
        readonly IAmendmentsService amendmentsService;
        readonly IMvxNavigationService navigationService;
        private List<AmendmentListItemViewModel> amendmentListItems;
        private MvxCommand<object> amendmentSelectedCmd;

        public AmendmentsViewModel(
            IMvxNavigationService navigationService,
            IAmendmentsService amendmentsService,
            IMvxMessenger messenger)
        {
            this.navigationService = navigationService;
            this.amendmentsService = amendmentsService;
            amendmentChangedActionToken = messenger?.SubscribeOnMainThread<CacheDataChanged>(AmendmentChangedAction);
        }

        public List<AmendmentListItemViewModel> AmendmentListItems
        {
            get { return amendmentListItems; }
            set
            {
                amendmentListItems = value;
                RaisePropertyChanged(() => AmendmentListItems);
            }
        }

        public ICommand AmendmentSelected
        {
            get
            {
                // The command is built once and reused, and items that are not list item view
                // models are ignored.
                amendmentSelectedCmd = amendmentSelectedCmd ?? new MvxCommand<object>(item =>
                {
                    if (item is AmendmentListItemViewModel entryView)
                    {
                        SelectedAmendment(entryView.Amendment);
                    }
                });

                return amendmentSelectedCmd;
            }
        }

        public override void Start()
        {
            base.Start();
            // LoadData runs on the thread pool and is not awaited, so Start returns before the
            // list is filled.
            Task.Run(async () => await LoadData()).ConfigureAwait(false);
        }

        private void AmendmentChangedAction(CacheDataChanged cacheDataChanged)
        {
            // Only changes raised by an amendment repository trigger a reload; other cache changes
            // are ignored.
            if (cacheDataChanged.Sender is IRepository<Amendment>)
            {
                Task.Run(async () => await LoadData()).ConfigureAwait(false);
            }
        }

        private async Task LoadData()
        {
            var amendments = await amendmentsService.GetOpen();

            var viewAmendments = new List<AmendmentListItemViewModel>(amendments.Select(amendment =>
            {
                return new AmendmentListItemViewModel(amendment);
            }));

            // The property raises change notification for bindings, so it is assigned on the main
            // thread. Each load puts in a new list rather than editing the old one.
            InvokeOnMainThread(() =>
            {
                AmendmentListItems = viewAmendments;
            });
        }

        private void SelectedAmendment(IGuidModel amendment)
        {
            // The navigation task is not awaited. The detail view receives only the amendment's Id
            // and loads the amendment itself.
            navigationService.Navigate<AmendmentViewModel, GuidNavigation>(new GuidNavigation
            {
                Guid = amendment.Id
            });
        }
    }
}
