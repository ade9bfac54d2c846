/*
 * Builds a monthly time report for the displayed month. LoadData fetches the month's time entries,
 * jobs and holidays and derives per-day target hours from each job's working time model. It
 * spreads every time entry over the days it covers in DailySumViewModel objects, then publishes
 * the day map and the actual, target and difference sums. Loads start on Initialize, on each
 * change of DisplayedDate and when the cache reports changed time entries, so several can overlap,
 * and a counter lets only the most recently started one publish. ShowAsPdf separately downloads
 * the server's report for the same month and saves it as a file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Itenso.TimePeriod;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using Selnotor.BusinessLayer.ApplicationMessages;
using Selnotor.BusinessLayer.MvxAddons;
using Selnotor.DataCache;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;
using Selnotor.Shared.Core.Extensions.Models;
using Selnotor.WebBackend;

namespace Selnotor.BusinessLayer.ViewModels
{
	public sealed class MonthlyOverviewViewModel : StatefulViewModelBase<MonthlyOverviewViewModel.SavedState>
	{
		private readonly IPlatformDialogService dialogService;
		private readonly IJobsService jobsService;
		private readonly IMvxMessenger messenger;
		private readonly IPlatformFileService platformFileService;
		private readonly IReportWebRepository reportWebRepository;
		private readonly ITimeEntriesService timeEntriesService;
		/// <summary>
		/// Held for the view model's lifetime because an MvvmCross messenger subscription lasts
		/// only as long as its token is referenced.
		/// </summary>
		private readonly MvxSubscriptionToken timeEntryChangedActionToken;
		private readonly object loadLock = new object();
		/// <summary>
		/// Incremented by every LoadData call; each load keeps its own number and publishes only if
		/// it still matches when its results are ready.
		/// </summary>
		private int loadCount;
		private DateTime displayedDate;
		private IList<DateTime> holidays;
		private MvxCommand showAsPdfCmd;
		private List<TimeEntry> timeEntries;

		public MonthlyOverviewViewModel(ITimeEntriesService timeEntriesService, IMvxMessenger messenger, ILoggerFactory logProvider, IJobsService jobsService, IReportWebRepository reportWebRepository, IPlatformDialogService dialogService, IPlatformFileService platformFileService) : base(logProvider)
		{
			this.timeEntriesService = timeEntriesService;
			this.messenger = messenger;
			this.dialogService = dialogService;
			this.jobsService = jobsService;
			this.reportWebRepository = reportWebRepository;
			this.platformFileService = platformFileService;

			timeEntryChangedActionToken = messenger?.SubscribeOnMainThread<CacheDataChanged>(TimeEntryChangedAction);
			displayedDate = DateTime.Today;
		}

		public string Title => $"{displayedDate:Y}";

		public DateTime DisplayedDate
		{
			get => displayedDate;
			set
			{
				// Only the date part counts, so setting another time on the same day raises no
				// notifications and starts no reload.
				if (displayedDate == value.Date)
				{
					return;
				}

				displayedDate = value.Date;
				RaisePropertyChanged(() => DisplayedDate);
				RaisePropertyChanged(() => Title);
				Log.LogInformation("DisplayDate Changed to '{0:G}'.", displayedDate);
				// This reload shows the loading dialog and runs on a thread-pool thread, so the
				// setter returns at once.
				Task.Run(() => LoadData(false));
			}
		}

		public Dictionary<DateTime, DailySumViewModel> DaysOfMonth { get; private set; }
		public TimeSpan ActualHoursSum { get; private set; }
		public TimeSpan TargetHoursSum { get; private set; }
		public TimeSpan DifferenceHoursSum { get; private set; }

		public IList<DateTime> Holidays
		{
			get => holidays;
			private set
			{
				holidays = value;
				RaisePropertyChanged(() => Holidays);
			}
		}

		public List<TimeEntry> TimeEntries
		{
			get => timeEntries;
			private set
			{
				timeEntries = value;
				RaisePropertyChanged(() => TimeEntries);
			}
		}

		/// <summary>
		/// AddMonths clamps the day to the target month's length, e.g. day 31 becomes day 30 when
		/// moving into a 30-day month; LoadData uses only year and month.
		/// </summary>
		public ICommand GoToNextMonth => new MvxCommand(() => DisplayedDate = DisplayedDate.AddMonths(1));

		public ICommand GoToPreviousMonth => new MvxCommand(() => DisplayedDate = DisplayedDate.AddMonths(-1));

		public ICommand ShowAsPdfCmd => showAsPdfCmd ?? (showAsPdfCmd = new MvxCommand(ShowAsPdf));

		protected override SavedState CreateState() => new SavedState()
		{
			Date = DisplayedDate
		};

		public override void ReloadState(SavedState savedState)
		{
			base.ReloadState(savedState);
			// Sets the field directly, so no change notification or reload is triggered here.
			displayedDate = savedState.Date;
		}

		public override async Task Initialize()
		{
			await base.Initialize();
			LoadData(true);
		}

		/// <summary>
		/// Passing true skips the progress dialog; the reloads after cache changes and on
		/// Initialize use that quiet mode.
		/// </summary>
		private async Task LoadData(bool hideProgressDlg = false)
		{
			Action closeDialog = null;
			// Only the load started last publishes its results.
			var load = System.Threading.Interlocked.Increment(ref loadCount);

			if (!hideProgressDlg)
			{
				dialogService.ShowProgressDialog("loading_data", (updateProgress, close) => closeDialog = close);
			}

			var _timeEntries = new List<TimeEntry>();
			IList<DateTime> _holidays = new List<DateTime>();
			var _daysOfMonth = new Dictionary<DateTime, DailySumViewModel>(32);

			try
			{
				var startDate = new DateTime(DisplayedDate.Year, DisplayedDate.Month, 1);
				// The last day comes from DaysInMonth, e.g. day 30 for a 30-day month; both bounds
				// are at midnight.
				var endDate = new DateTime(DisplayedDate.Year, DisplayedDate.Month, DateTime.DaysInMonth(DisplayedDate.Year, DisplayedDate.Month));
				_timeEntries = (await timeEntriesService.Get(startDate, endDate)).ToList();

				Log.LogInformation("Loaded '{0}' TimeEntries for periode {1:G} to {2:G}.", _timeEntries.Count, startDate, endDate);

				var jobs = (await jobsService.Get(startDate, endDate)).ToList();
				Log.LogInformation("Loaded '{0}' Jobs for periode {1:G} to {2:G}.", jobs.Count, startDate, endDate);

				// Only an ArgumentNullException is absorbed here, which leaves the holidays empty;
				// any other error falls through to the outer catch and nothing is published.
				try
				{
					_holidays = await jobsService.GetHolidaysForJobsInTimeframe(startDate, endDate);
				}
				catch (ArgumentNullException ex)
				{
					Log.LogError(ex, "error while calculation holidays, '{0}' TimeEntries for periode {1:G} to {2:G}.", _timeEntries.Count, startDate, endDate);
				}

				// Maps each job to its planned hours per weekday; a weekday with no entry in the
				// job's working time model gets 0.
				var workingTimes = new Dictionary<Job, Dictionary<DayOfWeek, double>>(4);

				foreach (var job in jobs)
				{
					workingTimes.Add(job, new Dictionary<DayOfWeek, double>(7));

					foreach (DayOfWeek dow in Enum.GetValues(typeof(DayOfWeek)))
					{
						var timeModelDay = job.WorkingTimeModel.WorkingTimes.SingleOrDefault(time =>
									time.Day == dow);
						var total = timeModelDay?.TotalDuration() ?? 0;

						workingTimes[job].Add(dow, total);
					}
				}

				var _targetHoursSum = TimeSpan.Zero;

				for (var day = startDate; day.Date <= endDate.Date; day = day.AddDays(1))
				{
					var holiday = _holidays != null && _holidays.Contains(day);
					var localDate = day;
					// The first job whose start and virtual end dates enclose the day supplies the
					// target; days with no such job, and holidays, get zero target hours.
					var job = jobs.Find(j => j.StartDate <= localDate &&
											 j.VirtualEndDate >= localDate);

					var dailySumViewModel = new DailySumViewModel(day, holiday)
					{
						TargetHours = job != null
							? TimeSpan.FromHours(holiday ? 0 : workingTimes[job][day.DayOfWeek])
							: TimeSpan.Zero
					};

					// Each loop day is at midnight, so today counts toward the target and days
					// after today do not.
					if (day <= DateTime.Now)
					{
						_targetHoursSum = _targetHoursSum.Add(dailySumViewModel.TargetHours);
					}

					if (_daysOfMonth.ContainsKey(day))
					{
						_daysOfMonth[day] = dailySumViewModel;
					}
					else
					{
						_daysOfMonth.Add(day, dailySumViewModel);
					}
				}

				// Entries are processed in parallel, so each per-day view model they update is
				// locked on its own below.
				Parallel.ForEach(_timeEntries, timeEntry =>
				{
					// Create timerange for maximum of one day to setup day intervals
					IList<TimeRange> timeSpanForDays = new List<TimeRange>();

					// Each entry becomes one or more ranges, each inside a single day. A
					// non-productive entry from 22:00 to 02:00 the next day yields 22:00 to
					// 23:59:59 on the first day and 00:00 to 02:00 on the second; a productive
					// entry crossing midnight yields only the first-day range.
					if (timeEntry.StartTime.Date.Equals(timeEntry.EndTime.Date))
					{
						timeSpanForDays.Add(new TimeRange(timeEntry.StartTime, timeEntry.EndTime, false));
					}
					else if (timeEntry.Type.IsProductive)
					{
						// end TimeEntry at 23:59 if its a productive playoff across days
						timeSpanForDays.Add(new TimeRange(timeEntry.StartTime,
							new DateTime(timeEntry.StartTime.Year, timeEntry.StartTime.Month, timeEntry.StartTime.Day,
								23, 59, 59), false));
					}
					else
					{
						// split TimeEntry in __PER DAY__ intervals
						var runner = timeEntry.StartTime;

						while (runner < timeEntry.EndTime)
						{
							var endDay = runner.Date.Equals(timeEntry.EndTime.Date)
								? timeEntry.EndTime
								: new DateTime(runner.Year, runner.Month, runner.Day, 23, 59, 59);

							timeSpanForDays.Add(new TimeRange(runner, endDay, false));
							runner = new DateTime(runner.Year, runner.Month, runner.Day).AddDays(1);
						}
					}

					foreach (var day in timeSpanForDays)
					{
						// Ranges that start on a day outside the displayed month find no entry and
						// are skipped.
						if (_daysOfMonth.TryGetValue(day.Start.Date, out var daysHoursSum) && daysHoursSum != null)
						{
							lock (daysHoursSum)
							{
								// A productive entry adds its full Duration once, to the day it
								// starts on, even when it crosses midnight, because it only ever
								// has one range.
								if (timeEntry.Type.IsProductive)
								{
									// for productive times just sum the hours
									daysHoursSum.ActualHours += TimeSpan.FromHours((double)timeEntry.Duration);
								}
								else
								{
									// for absent (non productive) hours respect the working time model
									var workingTimeModelDay =
										timeEntry.Job.WorkingTimeModel.WorkingTimes.SingleOrDefault(
											time =>
												time.Day == day.Start.DayOfWeek);

									// Absence counts only where it overlaps the planned working
									// slots for that weekday; if the model has no slots for the
									// day, nothing is added.
									if (workingTimeModelDay != null)
									{
										// from working time for day, only work within current day time entry
										var intersectDays = workingTimeModelDay.AllWorkingTimes()
											.Where(cio => day.Start.TimeOfDay < cio.To && day.End.TimeOfDay > cio.From);

										var daySpan = TimeSpan.Zero;

										// sum up intersecting times
										foreach (var intersectDay in intersectDays)
										{
											if (intersectDay.From >= day.Start.TimeOfDay && intersectDay.To <= day.End.TimeOfDay)
											{
												// handle days completly within working time
												daySpan += intersectDay.To - intersectDay.From;
												continue;
											}

											// calculate intersecting time spans on dates without day
											// without date day calculates from 01.01.01 to 31.12.99  
											// while workingday starts at 8:30 and spans to 23:15
											// so in first iteration there will be NO overlapping
											var workingday = new TimeRange(day.Start.Date.Add(intersectDay.From), day.Start.Date.Add(intersectDay.To));
											// Example: a slot from 08:00 to 12:00 against an
											// absence range from 10:00 to 23:59:59 is not fully
											// contained, so the intersection from 10:00 to 12:00
											// adds 2 hours.
											var intersect = workingday.GetIntersection(day);
											if (intersect != null)
											{
												daySpan += intersect.Duration;
											}
										}

										daysHoursSum.ActualHours += daySpan;
									}
								}
							}
						}
					}
				});

				// Actual hours are summed over days not after the current time, like the target
				// sum, so the difference compares the same days; e.g. 150 actual against 160
				// target gives minus 10 hours.
				var _actualHoursSum = TimeSpan.FromHours(_daysOfMonth.Where(pair => pair.Value.Date <= DateTime.Now).Sum(pair => pair.Value.ActualHours.TotalHours));
				// Published together under a lock so the collections and sums always belong to the
				// same load; a load overtaken by a later one publishes nothing.
				lock (loadLock)
				{
					// A load overtaken by a later one returns here, but its finally block still
					// runs and closes its own dialog.
					if (load != loadCount)
					{
						return;
					}

					TargetHoursSum = _targetHoursSum;
					ActualHoursSum = _actualHoursSum;
					DifferenceHoursSum = ActualHoursSum.Subtract(TargetHoursSum);
					// TimeEntries and Holidays notify from their setters on this thread, while the
					// day map and the sums are announced in finally on the main thread.
					TimeEntries = _timeEntries;
					Holidays = _holidays;
					DaysOfMonth = _daysOfMonth;
				}
			}
			catch (Exception ex)
			{
				Log.LogError(ex, "error while calculating values.");
			}
			finally
			{
				// Notifications are raised even after a failure or an overtaken load, so bound
				// views re-read the current values and the dialog is closed.
				InvokeOnMainThread(() =>
				{
					RaisePropertyChanged(() => DaysOfMonth);
					RaisePropertyChanged(() => TargetHoursSum);
					RaisePropertyChanged(() => ActualHoursSum);
					RaisePropertyChanged(() => DifferenceHoursSum);
					closeDialog?.Invoke();
				}, true);
			}
		}

		private void TimeEntryChangedAction(CacheDataChanged cacheDataChanged)
		{
			// Only changes sent by a TimeEntry repository trigger a reload, which runs without the
			// progress dialog.
			if (cacheDataChanged.Sender is IRepository<TimeEntry>)
			{
				Task.Run(() => LoadData(true));
			}
		}

		private void ShowAsPdf()
		{
			Action closeProgress = null;
			dialogService.ShowProgressDialog("generate_pdf", (aProgress, aClose) => closeProgress = aClose);

			Task.Run(async () =>
			{
				var startDate = new DateTime(DisplayedDate.Year, DisplayedDate.Month, 1);
				var endDate = new DateTime(DisplayedDate.Year, DisplayedDate.Month, DateTime.DaysInMonth(DisplayedDate.Year, DisplayedDate.Month));

				var report = (await reportWebRepository.EmployeeTimeReport(startDate, endDate));

				// A null or empty report only shows the information dialog; otherwise the file
				// name uses the unpadded month, e.g. month 3 gives a name ending in -3.pdf.
				if (report != null && report.Length != 0)
				{
					platformFileService.WriteToDownloadDirectory(
						$"selnotor-timereport-{DisplayedDate.Year}-{DisplayedDate.Month}.pdf", report, true);
				}
				else
				{
					await dialogService.ShowInformation("generate_pdf_error_title", "generate_pdf_error_text");
				}
			}).ContinueWith(task =>
			{
				// The continuation runs whether the task succeeded or faulted, so the progress
				// dialog is closed in both cases.
				closeProgress?.Invoke();
				// A failed download or write is shown, not dropped silently.
				if (task.IsFaulted)
				{
					dialogService.ShowInformation("generate_pdf_error_title", "generate_pdf_error_text");
				}
			});
		}

		public class SavedState
		{
			public DateTime Date { get; set; }
		}
	}
}
