/*
 * Tests the time entries service and the monthly overview on a logged-in, synced host. Start logs
 * in, syncs, and stores in the monday field a Monday of last month whose following day is also no
 * holiday. Both tests create entries on that Monday and the next day, so Start must run first. The
 * first test follows one entry through save, upload, delete and the upload of its deletion. The
 * second checks the overview's target, actual and difference sums for last month.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selnotor.BusinessLayer.ViewModels;
using Selnotor.DataCache;
using Selnotor.DataModels.Contexts;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;
using Selnotor.WebBackend;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xunit;

namespace Selnotor.Tests.BusinessLayer
{
    public sealed class TimeEntriesTests : AppTest
    {
        /// <summary>
        /// First day of the month before today's month, computed once per test run.
        /// </summary>
        private static readonly DateTime LastMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);

        private DateTime monday;

        [Fact]
        public async Task NewRapportTakesTheJobsWorkingTimeIsSavedUploadedAndDeleted()
        {
            var service = await Start();
            var sync = Host.Resolve<ISyncService>();

            var context = await service.CreateNew(monday, true);
            var entry = context.TimeEntry;

            Assert.Equal(CreateOrEditTimeEntryContextMode.Create, context.Mode);
            // A new rapport takes the job's working time for the day, here 7:30 to 16:00.
            Assert.Equal((monday.AddHours(7.5), monday.AddHours(16)), (entry.StartTime, entry.EndTime));
            Assert.True(entry.Type.IsProductive);

            await service.Save(entry);
            // An absence the day after takes none of the rapport's productive type.
            Assert.Null((await service.CreateNew(monday.AddDays(1), false)).TimeEntry.Type);

            Assert.Equal(7.75m, entry.Duration);
            Assert.Equal(7.75m, (await service.GetById(entry.Id)).TimeEntry.Duration);
            // Saving one entry queues three sync tasks, which the following Run uploads.
            Assert.Equal(3, sync.TaskCount);
            await sync.Run();
            Assert.Contains(entry.Id, await ServerIds());

            await service.Delete(entry);

            // Delete only marks the entry as deleted locally. The entry leaves the local list
            // after the next sync has removed it on the server.
            Assert.True((await service.GetAll()).Single(e => e.Id == entry.Id).Deleted);
            await sync.Run();
            Assert.DoesNotContain(entry.Id, await ServerIds());
            Assert.DoesNotContain(entry.Id, (await service.GetAll()).Select(e => e.Id));
        }

        [Fact]
        public async Task MonthlyOverviewSumsTargetAndActualHours()
        {
            var service = await Start();
            var rapport = (await service.CreateNew(monday, true)).TimeEntry;
            var absence = (await service.CreateNew(monday.AddDays(1), false)).TimeEntry;
            absence.Type = Host.Resolve<IRepository<TimeEntryType>>().GetAll().First(type => !type.IsProductive);
            (absence.StartTime, absence.EndTime) = (monday.AddDays(1), monday.AddDays(1).AddHours(23));
            await service.Save(rapport, absence);

            await Host.Resolve<IMvxNavigationService>().Navigate<MonthlyOverviewViewModel>();
            var overview = (MonthlyOverviewViewModel)((MvxViewModelInstanceRequest)Host.Views.Shown.Last()).ViewModelInstance;
            overview.DisplayedDate = LastMonth;
            // Setting DisplayedDate reloads the month asynchronously. Waiting until the first day
            // key is last month keeps the test from reading the sums of the month shown before.
            await AppHost.Until(() => overview.DaysOfMonth?.Keys.First() == LastMonth);

            var holidays = await Holidays();
            var workDays = Enumerable.Range(0, DateTime.DaysInMonth(LastMonth.Year, LastMonth.Month)).Select(d => LastMonth.AddDays(d))
                                     .Count(day => day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday && !holidays.Contains(day));
            Assert.Equal(TimeSpan.FromHours(8.5 * workDays), overview.TargetHoursSum);
            // The 7.75 hours of the rapport plus 8.5 for the absence, which counts one day's
            // target rather than its 23-hour span.
            Assert.Equal(TimeSpan.FromHours(7.75 + 8.5), overview.ActualHoursSum);
            Assert.Equal(overview.ActualHoursSum - overview.TargetHoursSum, overview.DifferenceHoursSum);
        }

        /// <summary>Logs in, syncs and picks a Monday of last month, when the seed user's job has no entries, before a work day.</summary>
        private async Task<ITimeEntriesService> Start()
        {
            await Host.Login();
            await SyncTests.Sync(Host);
            var holidays = await Holidays();
            // Adding (8 - DayOfWeek) % 7 days reaches the first Monday. A month starting on a
            // Wednesday (3) adds 5 days, one starting on a Sunday (0) adds 1, and one starting on
            // a Monday adds 0.
            var firstMonday = LastMonth.AddDays((8 - (int)LastMonth.DayOfWeek) % 7);
            // Only the first four Mondays are tried, and all of them lie within the month. First
            // throws if each of them, or the Tuesday after it, is a holiday.
            monday = Enumerable.Range(0, 4).Select(week => firstMonday.AddDays(7 * week)).First(day => !holidays.Contains(day) && !holidays.Contains(day.AddDays(1)));
            return Host.Resolve<ITimeEntriesService>();
        }

        private Task<IList<DateTime>> Holidays()
            => Host.Resolve<IJobsService>().GetHolidaysForJobsInTimeframe(LastMonth, LastMonth.AddMonths(1).AddDays(-1));

        private async Task<Guid[]> ServerIds()
            => (await Host.Resolve<IWebRepository<TimeEntry>>().RequestData()).Select(e => e.Id).ToArray();
    }
}
