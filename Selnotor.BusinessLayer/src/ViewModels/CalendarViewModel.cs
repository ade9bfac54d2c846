/*
 * Loads the logged-in user's time entries and job holidays for a window around the displayed date,
 * and shows them per selected day in a month or week calendar. Changing ViewMode or DisplayedDate,
 * calling Start, or a time-entry cache change message each start LoadData on a background task. A
 * shared counter lets only the most recently started load publish its results. SelectedDate drives
 * DisplayedDate and the per-day lists EntriesOfDay and TimeEntriesForDay, which are recomputed
 * from TimeEntries on every read. Tapping an entry of the day opens the rapport or absence editor
 * depending on its type, and a logout message clears the loaded data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Selnotor.BusinessLayer.ApplicationMessages;
using Selnotor.BusinessLayer.MvxAddons;
using Selnotor.BusinessLayer.ViewModels.NavigationModels;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;

namespace Selnotor.BusinessLayer.ViewModels
{
    /// <summary>
    /// The saved state records the selected date, the displayed date and the view mode, so they
    /// survive a state save and reload.
    /// </summary>
    public sealed class CalendarViewModel : StatefulViewModelBase<CalendarViewModel.SavedState>
    {
        private readonly IJobsService jobsService;
        private readonly IMvxMessenger messenger;
        private readonly MvxSubscriptionToken timeEntryChangedActionToken;
        private readonly MvxSubscriptionToken userStatusChangedActionToken;
        private readonly IMvxNavigationService navigationService;
        private readonly ITimeEntriesService timeEntriesService;
        private readonly IUserService userService;
        private DateTime displayedDate;
        private IList<DateTime> holidays;
        /// <summary>
        /// Incremented by each LoadData call; a load publishes only while its own number still
        /// equals this value.
        /// </summary>
        private int loadCount;
        private DateTime selectedDate;
        private List<TimeEntry> timeEntries;
        private MvxCommand<TimeEntryViewModel> timeEntriesForDaySelected;
        /// <summary>
        /// Read by the command's can-execute check; it is false while a navigation started from the
        /// day list is in progress.
        /// </summary>
        private bool timeEntriesForDaySelectedCanExecute;
        private CalendarViewMode viewMode;

        public ICommand AddRapportCmd
        {
            // A new command is built on every read; it opens the rapport editor prefilled with the
            // currently selected day.
            get { return new MvxAsyncCommand(async () => await this.navigationService.Navigate<RapportViewModel, TimeEntryNavigation>(new TimeEntryNavigation { Date = this.SelectedDate })); }
        }

        public ICommand AddAbsenceCmd
        {
            // Same as AddRapportCmd, but opens the absence editor.
            get { return new MvxAsyncCommand(async () => await this.navigationService.Navigate<AbsenceViewModel, TimeEntryNavigation>(new TimeEntryNavigation { Date = this.SelectedDate })); }
        }

        public CalendarViewModel(
            IMvxNavigationService navigationService,
            ITimeEntriesService timeEntriesService,
            IUserService userService,
            IMvxMessenger messenger,
            ILoggerFactory logProvider,
            IJobsService jobsService)
            : base(logProvider)
        {
            this.timeEntriesService = timeEntriesService;
            this.userService = userService;
            this.messenger = messenger;
            this.jobsService = jobsService;
            this.navigationService = navigationService;
            // The tokens are held in fields because the messenger keeps a subscription only while
            // its token is referenced; if messenger is null, both tokens stay null and no message
            // arrives.
            this.timeEntryChangedActionToken = this.messenger?.SubscribeOnMainThread<CacheDataChanged>(this.TimeEntryChangedAction);
            this.userStatusChangedActionToken = this.messenger?.SubscribeOnMainThread<ResetClient>(this.UserStatusChangedAction);
        }

        public CalendarViewMode ViewMode
        {
            get => this.viewMode;
            set
            {
                // Assigning the current mode does nothing, so no redundant reload starts.
                if (this.viewMode == value) return;
                this.viewMode = value;
                RaisePropertyChanged(() => ViewMode);
                // The reload runs on the thread pool and is not awaited; the counter in LoadData
                // drops its result if a newer load starts in the meantime.
                Task.Run(async () => await LoadData()).ConfigureAwait(false);
                this.Log.LogInformation("ViewMode Changed to '{0}'.", this.viewMode);
            }
        }

        public DateTime DisplayedDate
        {
            get => this.displayedDate;
            set
            {
                // Only the date part is kept, so assigning another time on the same day neither
                // notifies nor reloads.
                if (this.displayedDate == value.Date) return;
                this.displayedDate = value.Date;
                RaisePropertyChanged(() => DisplayedDate);
                Task.Run(async () => await LoadData()).ConfigureAwait(false);
                this.Log.LogInformation("DisplayDate Changed to '{0:G}'.", this.displayedDate);
            }
        }

        public DateTime SelectedDate
        {
            get => this.selectedDate;
            set
            {
                if (this.selectedDate == value.Date) return;
                this.selectedDate = value.Date;
                // Setting DisplayedDate keeps the calendar title on the selected day, and it
                // reloads only if that day differs from the displayed one.
                this.DisplayedDate = this.selectedDate; // Update Title

                RaisePropertyChanged(() => SelectedDate);

                // The per-day lists are computed on read, so these notifications are what make
                // bound views fetch them again.
                RaisePropertyChanged(() => EntriesOfDay);
                RaisePropertyChanged(() => TimeEntriesForDay);
                this.Log.LogInformation("SelectedDate Changed to '{0:G}'.", this.selectedDate);
            }
        }

        /// <summary>
        /// Sorted by start time and recomputed on each access.
        /// </summary>
        public List<TimeEntry> EntriesOfDay => GetForDay(SelectedDate).OrderBy(o => o.StartTime).ToList();

        public List<TimeEntry> TimeEntries
        {
            get => this.timeEntries;
            private set
            {
                // Replacing the list also refreshes both per-day lists, because they are derived
                // from it.
                this.timeEntries = value;
                RaisePropertyChanged(() => TimeEntries);
                RaisePropertyChanged(() => EntriesOfDay);
                RaisePropertyChanged(() => TimeEntriesForDay);
            }
        }

        public List<TimeEntryViewModel> TimeEntriesForDay
        {
            get
            {
                // Each read builds new TimeEntryViewModel instances, passing the selected day to
                // each.
                var entries = GetForDay(SelectedDate).OrderBy(entry => entry.StartTime).Select(entry => new TimeEntryViewModel(entry, this.SelectedDate)).ToList();
                this.Log.LogInformation("Loaded '{0}' TimeEntryViewModel for {1:G}.", entries.Count, this.SelectedDate);
                return entries;
            }
        }

        public ICommand TimeEntriesForDaySelected
        {
            get
            {
                // Created once, on first read; the can-execute flag is set true at that point, so
                // the command starts enabled.
                if (this.timeEntriesForDaySelected == null)
                {
                    this.timeEntriesForDaySelected = new MvxCommand<TimeEntryViewModel>(async item => { await SelectedItem(item.TimeEntry); }, item => this.timeEntriesForDaySelectedCanExecute);
                    this.timeEntriesForDaySelectedCanExecute = true;
                }

                return this.timeEntriesForDaySelected;
            }
        }

        public IList<DateTime> Holidays
        {
            get => this.holidays;
            private set
            {
                this.holidays = value;
                RaisePropertyChanged(() => Holidays);
            }
        }

        public override void Prepare()
        {
            // The backing fields are written directly, so no change notification or background
            // load fires before Start; the default is Month view on today.
            this.viewMode = CalendarViewMode.Month;
            this.displayedDate = DateTime.Today;
            this.selectedDate = DateTime.Today;
        }

        protected override SavedState CreateState()
        {
            return new SavedState
            {
                SelectedDate = SelectedDate,
                DisplayDate = DisplayedDate,
                Mode = ViewMode
            };
        }

        public override void ReloadState(SavedState savedState)
        {
            base.ReloadState(savedState);

            // Like Prepare, this restores through the backing fields, so the restored values do
            // not each trigger a load; Start loads afterwards.
            this.viewMode = savedState.Mode;
            this.selectedDate = savedState.SelectedDate;
            this.displayedDate = savedState.DisplayDate;
        }

        public override void Start()
        {
            base.Start();
            // The initial load is fire-and-forget.
            Task.Run(async () => await LoadData()).ConfigureAwait(false);
        }

        private IEnumerable<TimeEntry> GetForDay(DateTime date)
        {
            // Before the first load completes TimeEntries is null, so an empty sequence is
            // returned.
            if (TimeEntries == null)
                return new List<TimeEntry>();
            var startDate = date;
            var endDate = date.AddDays(1);
            // An entry counts for the day when it overlaps the span from midnight to the next
            // midnight. An entry running from 22:00 the night before to 01:00 is included. So is
            // one ending exactly at the day's starting midnight, because EndTime is compared with
            // >=.
            return TimeEntries.Where(entry => entry.StartTime < endDate && entry.EndTime >= startDate);
        }

        private async Task LoadData()
        {
            if (!this.userService.LoggedIn)
                return;
            // Only the load started last publishes its results.
            var load = System.Threading.Interlocked.Increment(ref this.loadCount);
            // Assigning through the property starts a further load, which raises the counter, so
            // this load then stops at its first counter check.
            if (DisplayedDate == default)
                DisplayedDate = DateTime.Today;
            DateTime startDate;
            DateTime endDate;
            if (ViewMode == CalendarViewMode.Month)
            {
                // The month window reaches from 42 days before the 1st to 42 days after the last
                // day; for a 30-day month that is 29 + 84 = 113 days from start to end.
                startDate = new DateTime(DisplayedDate.Year, DisplayedDate.Month, 1).AddDays(-42);
                endDate = new DateTime(DisplayedDate.Year, DisplayedDate.Month, DateTime.DaysInMonth(DisplayedDate.Year, DisplayedDate.Month)).AddDays(42);
            }
            else if (ViewMode == CalendarViewMode.Week)
            {
                // The week window runs from 7 days before to 7 days after the displayed day, 14
                // days between start and end.
                startDate = new DateTime(DisplayedDate.Year, DisplayedDate.Month, DisplayedDate.Day).AddDays(-7);
                endDate = new DateTime(DisplayedDate.Year, DisplayedDate.Month, this.displayedDate.Day).AddDays(7);
            }
            else
            {
                // Any other mode publishes an empty list without querying the service, and
                // Holidays keep their previous value.
                this.TimeEntries = new List<TimeEntry>();
                this.Log.LogInformation("Loaded '{0}' TimeEntries as not displayed in years view.", this.TimeEntries.Count);
                return;
            }

            var entries = await this.timeEntriesService.Get(startDate, endDate);
            // A newer load started while this one waited, so these entries are dropped.
            if (load != this.loadCount)
                return;
            // Entries flagged as deleted are removed before publishing.
            this.TimeEntries = entries.Where(entry => !entry.Deleted).ToList();
            try
            {
                // Holidays are fetched after the entries are published, so the view can show
                // entries while this second call is pending.
                var holidays = await this.jobsService.GetHolidaysForJobsInTimeframe(startDate, endDate);
                if (load != this.loadCount)
                    return;
                this.Holidays = holidays;
            }
            catch (ArgumentNullException e)
            {
                // Only ArgumentNullException is caught; the time entries already published stay in
                // place, and any other exception type leaves the method.
                this.Log.LogError("error while calculation holidays, '{0}' TimeEntries for periode {1:G} to {2:G}.", e, this.TimeEntries.Count, startDate, endDate);
            }

            this.Log.LogInformation("Loaded '{0}' TimeEntries for periode {1:G} to {2:G}.", this.TimeEntries.Count, startDate, endDate);
        }

        private void ClearData()
        {
            // Empty lists are used rather than null, so GetForDay and the bindings see zero items.
            this.TimeEntries = new List<TimeEntry>();
            this.Holidays = new List<DateTime>();
            this.Log.LogInformation("Cleared TimeEntries Data.");
        }

        private async Task SelectedItem(TimeEntry entry)
        {
            Log.LogDebug(entry.Id.ToString());
            // Disabling the command before navigating stops further taps from starting a second
            // navigation; the finally block enables it again even when Type is null or navigation
            // throws.
            this.timeEntriesForDaySelectedCanExecute = false;
            this.timeEntriesForDaySelected.RaiseCanExecuteChanged();

            try
            {
                // Entries without a type open no editor.
                if (entry.Type == null)
                    return;
                // Productive types open the rapport editor and all other types the absence editor,
                // both by the entry's id.
                if (entry.Type.IsProductive)
                    await this.navigationService.Navigate<RapportViewModel, TimeEntryNavigation>(new TimeEntryNavigation { Guid = entry.Id });
                else
                    await this.navigationService.Navigate<AbsenceViewModel, TimeEntryNavigation>(new TimeEntryNavigation { Guid = entry.Id });
            }
            finally
            {
                this.timeEntriesForDaySelectedCanExecute = true;
                this.timeEntriesForDaySelected.RaiseCanExecuteChanged();
            }
        }

        private void TimeEntryChangedAction(CacheDataChanged cacheDataChanged)
        {
            // Only changes from the time-entry repository trigger a reload; change messages from
            // other caches are ignored.
            if (cacheDataChanged.Sender is DataCache.IRepository<TimeEntry>) Task.Run(async () => await this.LoadData()).ConfigureAwait(false);
        }

        private void UserStatusChangedAction(ResetClient resetClient)
        {
            // Only a logout reset clears the data; other reasons leave it displayed.
            if (resetClient.Reason == ResetClientReason.Logout) ClearData();
        }

        /// <summary>
        /// Snapshot produced by CreateState and consumed by ReloadState.
        /// </summary>
        public class SavedState
        {
            public DateTime SelectedDate { get; set; }

            public DateTime DisplayDate { get; set; }
            public CalendarViewMode Mode { get; set; }
        }
    }
}
