/*
 * Base for data cache tests. Each instance points Realm at its own temp folder and replaces the
 * global MvvmCross IoC provider. It registers a logged-in test user, a platform service whose
 * every member throws, and a null logger factory, then joins the RealmIO module through AppHost.
 * Dispose deletes the folder again. The Collection attribute keeps deriving tests from running in
 * parallel over the static Mvx.IoCProvider and RealmConfiguration.DefaultFolder. Helpers build
 * jobs with one Monday working time and time entries on them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MvvmCross;
using MvvmCross.IoC;
using Realms;
using Selnotor.DataCache;
using Selnotor.DataCache.RealmIO;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;
using Selnotor.Shared.Contracts.Abstractions.Models;
using Selnotor.Tests.BusinessLayer;
using Xunit;

namespace Selnotor.Tests.DataCache
{
    /// <summary>
    /// 004's module registered and its maps built as App does, with 001's generic maps, over the
    /// Realm stand-in in a temp folder, user "alice" logged in.
    /// </summary>
    [Collection(MvxCollection.Name)]
    public abstract class CacheTestBase : IDisposable
    {
        /// <summary>
        /// Entries placed on this day match the single Monday working time that NewJob builds.
        /// </summary>
        protected static readonly DateTime Day = new DateTime(2024, 3, 4); // a Monday
        protected readonly TestUser User = new TestUser { User = new UserInformation { Username = "alice", OnServer = "srv" } };
        /// <summary>
        /// Unique per instance, so no two tests share a database file.
        /// </summary>
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "selnotor-" + Guid.NewGuid().ToString("N"));

        protected CacheTestBase()
        {
            // Set before anything opens a realm, so the database file lands in Folder, where
            // DatabaseFile and Dispose expect it.
            RealmConfiguration.DefaultFolder = Folder;
            // A fresh provider per test keeps registrations from earlier tests out.
            Mvx.IoCProvider = new MvxIoCProvider();
            Mvx.IoCProvider.RegisterSingleton<IUserService>(User);
            // A platform service whose members the cache never calls.
            Mvx.IoCProvider.RegisterSingleton(Fake<IPlatformTasksService>.Of((name, args) => throw new NotSupportedException(name)));
            Mvx.IoCProvider.RegisterSingleton<ILoggerFactory>(NullLoggerFactory.Instance);
            // Joined after the registrations above, so they are already in place for the module.
            AppHost.Join(new Selnotor.DataCache.RealmIO.Module());
        }

        protected static T Get<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

        /// <summary>
        /// The database service supplies DatabaseName. The path holds only while Folder is Realm's
        /// default folder.
        /// </summary>
        protected string DatabaseFile => Path.Combine(Folder, Get<IDatabaseService>().DatabaseName);

        /// <summary>
        /// Sorted ids, so comparisons of model sets ignore order.
        /// </summary>
        protected static IEnumerable<Guid> Ids(IEnumerable<IGuidModel> models) => models.Select(m => m.Id).OrderBy(id => id);

        /// <summary>
        /// Builds a job whose company uses a 15-minute clock slice, with no costcenters or holidays
        /// and one Monday work period from 8:00 to 17:00. A null end gives an open-ended job.
        /// </summary>
        protected static Job NewJob(DateTime start, DateTime? end = null) => new Job
        {
            Id = Guid.NewGuid(),
            StartDate = start,
            EndDate = end,
            Company = new Company { Id = Guid.NewGuid(), Name = "ACME", Settings = new CompanySettings { ClockInOutTimeSlice = 15 }, Costcenters = new List<Costcenter>() },
            HolidayCalendar = new HolidayCalendar { Id = Guid.NewGuid(), Holidays = new List<Holiday>() },
            WorkingTimeModel = new WorkingTimeModel
            {
                Id = Guid.NewGuid(),
                WorkingTimes = new List<WorkingTime>
                {
                    new WorkingTime
                    {
                        Id = Guid.NewGuid(),
                        Day = DayOfWeek.Monday,
                        ClockInOuts = new List<ClockInOut> { new ClockInOut { Id = Guid.NewGuid(), From = TimeSpan.FromHours(8), To = TimeSpan.FromHours(17), Type = ClockInOutType.Work } },
                    },
                },
            },
        };

        /// <summary>
        /// EndTime is start plus hours, so Day.AddHours(8) with 2.5 ends at 10:30. Images starts
        /// empty rather than null.
        /// </summary>
        protected static TimeEntry NewEntry(Job job, DateTime start, double hours, string comment = null) => new TimeEntry
        {
            Id = Guid.NewGuid(),
            Job = job,
            StartTime = start,
            EndTime = start.AddHours(hours),
            Comment = comment,
            Images = new ObservableCollection<FileInformation>(),
        };

        public void Dispose()
        {
            // A test that never opened a database may leave no folder behind.
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
        }

        /// <summary>
        /// The user service seen by the cache. It counts as logged in and authenticated whenever
        /// User is set, every login or logout method throws NotSupportedException, and StateChanged
        /// is never raised.
        /// </summary>
        protected sealed class TestUser : IUserService
        {
            public UserInformation User { get; set; }
            public bool LoggedIn => User != null;
            public bool LoggedInAuthenticated => LoggedIn;
            public UserAuthentication UserAuthentication => null;
            public event EventHandler<UserState> StateChanged;
            public bool TryLogin() => throw new NotSupportedException();
            public Task<bool> ReAuthenticateWithServer() => throw new NotSupportedException();
            public Task Login(string username, string password, string domain) => throw new NotSupportedException();
            public Task Logout() => throw new NotSupportedException();
        }
    }
}
