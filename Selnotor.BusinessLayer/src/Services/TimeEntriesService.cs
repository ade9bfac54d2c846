/*
 * Builds, stores, removes and loads time entries, handing storage to two repositories and queueing
 * an upload sync after every write or delete. CreateNew finds the job for the requested time and
 * reads the recent entries through Get. It then moves the start to the end of the latest entry on
 * the same day and builds a new entry whose times come from the job's working-time model. Save and
 * Delete give each entry one shared LastModified stamp, call the repository, commit pending image
 * changes and add a TimeEntriesUploadSyncTask. CreateNew and GetById wrap the entry in a create or
 * edit context, and both use the same rule to build the list of types to choose from.
 */
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selnotor.BusinessLayer.Services.Contexts;
using Selnotor.BusinessLayer.Services.SyncTasks;
using Selnotor.DataCache;
using Selnotor.DataCache.Repositories.Filters;
using Selnotor.DataModels.Contexts;
using Selnotor.DataModels.Extensions;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;
using Selnotor.Shared.Core.Extensions;
using Selnotor.Shared.Core.Utils;

namespace Selnotor.BusinessLayer.Services
{
    public sealed class TimeEntriesService : ITimeEntriesService
    {
        private readonly IImageService imageService;
        private readonly IJobsService jobsService;
        private readonly IRepository<TimeEntry> timeEntryRepository;
        private readonly IRepository<TimeEntryType> timeEntryTypeRepository;
        private readonly ISyncService syncService;

        public TimeEntriesService(IRepository<TimeEntry> timeEntryRepository, IRepository<TimeEntryType> timeEntryTypeRepository,
                                  IJobsService jobsService, ISyncService syncService, IImageService imageService)
        {
            this.timeEntryRepository = timeEntryRepository;
            this.timeEntryTypeRepository = timeEntryTypeRepository;
            this.jobsService = jobsService;
            this.syncService = syncService;
            this.imageService = imageService;
        }

        public async Task<ICreateOrEditTimeEntryContext> CreateNew(DateTime forTime, bool productive)
        {
            // When no job covers forTime, the last known job is used instead, and forTime moves to
            // that job's StartDate so that the calculated times fall inside it.
            var job = await jobsService.JobAtDate(forTime);
            if(job == null)
            {
                job = await jobsService.GetLastKnownJob();
                if(job != null)
                {
                    forTime = job.StartDate;
                }
            }

            if(job == null)
            {
                // Reached only when both lookups return null; the message shows the time in local
                // round-trip format.
                throw new ArgumentException($"No Job at specified date '{forTime.ToLocalTime():O}'.", nameof(forTime));
            }

            // Use a filter to assure that we get enough and the correct entries back and avoid time zone problems.
            var filterDate = forTime.Date;
            // For a forTime at 14:30 on day D, this reads from D minus five days at 00:00:00 up to
            // D at 23:59:59.
            var oldEntries = await Get(filterDate.AddDays(-5), filterDate.AddDays(1).AddSeconds(-1));

            TimeEntry existingEntry = null;
            if(oldEntries != null)
            {
                // Materialises the sequence once so that the two orderings below do not enumerate
                // the repository result twice.
                var existingEntries = oldEntries as TimeEntry[] ?? oldEntries.ToArray();

                // The latest entry by end time decides where the new entry starts, whatever its
                // type. The latest productive entry is kept separately, and a new productive entry
                // copies its type and cost centres.
                var lastEntry = existingEntries.OrderByDescending(o => o.EndTime).FirstOrDefault();

                // Every entry in the range must have a non-null Type, or reading IsProductive
                // throws a NullReferenceException.
                existingEntry = existingEntries.OrderByDescending(o => o.EndTime)
                                               .FirstOrDefault(w => w.Type.IsProductive);

                // Continue on day after the entry before if there is one...
                if(lastEntry != null && lastEntry.EndTime.Date.Equals(forTime.Date))
                {
                    // Only an entry ending on the same calendar date as forTime moves the start.
                    // For example, if the latest entry ends at 12:15 that day, the new entry
                    // starts at 12:15; if it ended the day before, forTime stays as it was.
                    forTime = lastEntry.EndTime;
                }
            }

            forTime = forTime.Truncate();

            // Only stored types whose productive flag matches the requested kind are offered.
            var entryTypes = timeEntryTypeRepository.GetAll().Where(type => type.IsProductive == productive).ToArray();

            var emptyTypes = new[]
            {
                new TimeEntryType { Description = "AbsenceView_Type" }
            };
            // An absence gets the placeholder "AbsenceView_Type" first, followed by the stored
            // non-productive types. A productive entry gets only the stored productive types, and
            // that list can be empty.
            var types = !productive
                            ? (entryTypes.Length > 0) ? emptyTypes.Concat(entryTypes).ToArray() : emptyTypes
                            : entryTypes;

            // In the entry built next, start and end are normalised to the company's clock-in/out
            // time slice. Cost centre and sub cost centre are copied only for a productive entry
            // whose previous productive entry belongs to the same job. The type is copied from
            // that previous entry whatever its job; without one, a productive entry takes the
            // first offered type and an absence gets no type.
            var entryTimes = forTime.CalculateStartEndFromWorkingTime<IList<WorkingTime>, ClockInOut>(job.WorkingTimeModel.WorkingTimes, productive);

            // clone the cost center and type from the last entry, based on the clock-in/out or dynamic state.
            var newEntry = new TimeEntry
            {
                Id = GuidCombGenerator.Generate(),
                Job = job,
                Costcenter = (existingEntry != null && productive && existingEntry?.Job?.Id == job.Id)
                                 ? existingEntry.Costcenter
                                 : default(Costcenter),
                SubCostcenter = (existingEntry != null && productive && existingEntry?.Job?.Id == job.Id)
                                    ? existingEntry?.SubCostcenter
                                    : default(SubCostcenter),
                Type = (existingEntry != null && productive)
                           ? existingEntry.Type
                           : (productive ? types.FirstOrDefault() : default(TimeEntryType)),
                StartTime = entryTimes.Item1.Truncate().NormalizeToMinutes(job.Company.Settings.ClockInOutTimeSlice),
                EndTime = entryTimes.Item2.Truncate().NormalizeToMinutes(job.Company.Settings.ClockInOutTimeSlice),
                UseOptionalBreaks = true,
                Duration = 0.0M,
                Breaks = 0.0M,
                Comment = string.Empty,
                IsLocked = false,
                Images = new System.Collections.ObjectModel.ObservableCollection<FileInformation>(),
                Deleted = false,
                LastModified = DateTime.UtcNow,
                LastSynchronized = default(DateTime?)
            };

            // The context carries forTime after any move to the job start or the previous entry's
            // end.
            return new CreateOrEditTimeEntryContext(forTime, newEntry, types, CreateOrEditTimeEntryContextMode.Create);
        }

        /// <summary>
        /// All entries in one call share a single LastModified value; an empty call still writes,
        /// commits images and queues an upload.
        /// </summary>
        public async Task Save(params TimeEntry[] entries)
        {
            var lastModified = DateTime.UtcNow;
            foreach(var timeEntry in entries)
            {
                timeEntry.LastModified = lastModified;

                // A sub cost centre is kept only when a cost centre is set and that cost centre
                // lists at least one sub cost centre.
                if(timeEntry.Costcenter == null)
                {
                    timeEntry.SubCostcenter = null;
                }
                else
                    if(timeEntry.SubCostcenter != null && timeEntry.Costcenter.SubCostcenters.Count <= 0)
                    {
                        timeEntry.SubCostcenter = null;
                    }

                timeEntry.StartTime = timeEntry.StartTime.Truncate();
                timeEntry.EndTime = timeEntry.EndTime.Truncate();

                // Runs after the times are truncated, so the stored duration matches the stored
                // start and end.
                timeEntry.UpdateDuration();
            }

            // Written only after the loop, so every entry is normalised before any of them is
            // stored.
            timeEntryRepository.Write(entries);

            imageService.CommitChanges();

            syncService.AddTask(new TimeEntriesUploadSyncTask());
        }

        public async Task Delete(params TimeEntry[] entries)
        {
            var now = DateTime.UtcNow;
            foreach(var entry in entries)
            {
                entry.LastModified = now;

                // Each image is stamped and removed one at a time, and every removal is awaited
                // before the entries themselves are deleted.
                foreach(var image in entry.Images)
                {
                    image.LastModified = now;

                    await imageService.Delete(image.Id);
                }
            }

            timeEntryRepository.Delete(entries);

            // Image changes are committed after the repository delete, then an upload is queued
            // just as in Save.
            imageService.CommitChanges();

            syncService.AddTask(new TimeEntriesUploadSyncTask());
        }

        public async Task<IEnumerable<TimeEntry>> GetAll()
        {
            return timeEntryRepository.GetAll();
        }

        public async Task<IEnumerable<TimeEntry>> Get(DateTime fromDate, DateTime toDate)
        {
            // A filter is resolved from the MvvmCross container on each call and filled with the
            // given range.
            var filter = Mvx.IoCProvider.Resolve<IFilterTimeEntry>();
            filter.FromDate = fromDate;
            filter.ToDate = toDate;
            return timeEntryRepository.Get(filter);
        }

        public async Task<ICreateOrEditTimeEntryContext> GetById(Guid id)
        {
            // The id must resolve to an entry with a Type, since the type list below is built from
            // its productive flag.
            var timeEntry = timeEntryRepository.Get(id);

            var entryTypes = timeEntryTypeRepository.GetAll().Where(type => type.IsProductive == timeEntry.Type.IsProductive).ToArray();

            var emptyType = new TimeEntryType
            {
                Description = "AbsenceView_Type"
            };

            var types = new[]
            {
                emptyType
            };
            // Follows the same rule as CreateNew: the placeholder comes first for absences and is
            // replaced by the stored productive types otherwise.
            if(!timeEntry.Type.IsProductive)
            {
                types = (entryTypes.Length > 0) ? types.Concat(entryTypes).ToArray() : types;
            }
            else
            {
                types = entryTypes;
            }

            // The context date is the start time's calendar date, and the mode is Edit, so the
            // stored entry itself is edited.
            return new CreateOrEditTimeEntryContext(timeEntry.StartTime.Date, timeEntry, types, CreateOrEditTimeEntryContextMode.Edit);
        }
    }
}
