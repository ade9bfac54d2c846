/*
 * Exercises the local cache's repositories and filters, each resolved through Get from the test
 * base, on entities built with NewJob and NewEntry. The tests write object graphs and read them
 * back whole. They check that filters keep the right rows by date range or status, and that Delete
 * only flags rows while PurgeDeleted removes them. Others check that the store is read back from a
 * copied file, recovers from a file that is not a database, and migrates a file with an older
 * schema version. Those file tests switch User and put a file at DatabaseFile before reading, so
 * later reads come from a store opened on that file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Selnotor.DataCache;
using Selnotor.DataCache.Repositories.Filters;
using Selnotor.DataModels.Extensions;
using Selnotor.DataModels.Models;
using Xunit;

namespace Selnotor.Tests.DataCache
{
    /// <summary>
    /// The local cache through 004's repositories and filters as its module registers them.
    /// </summary>
    public class RepositoryTests : CacheTestBase
    {
        /// <summary>
        /// Saves an entry with its type, cost centre, sub cost centre, images and job, reads it
        /// back as a full graph, then rewrites it and checks that the rewrite replaced the row
        /// instead of adding one.
        /// </summary>
        [Fact]
        public void TimeEntry_WithJobTypeCostcentreAndImages_IsReadBackAndUpdatedInPlace()
        {
            var sub = new SubCostcenter { Id = Guid.NewGuid(), Name = "Sub" };
            // The same sub cost centre object is both the entry's SubCostcenter and the only item
            // in the cost centre's list, so the read-back checks that both paths lead to the same
            // name.
            var costcenter = new Costcenter { Id = Guid.NewGuid(), Name = "Site", SubCostcenters = new List<SubCostcenter> { sub } };
            var type = new TimeEntryType { Id = Guid.NewGuid(), Description = "Work", IsProductive = true };
            var job = NewJob(Day);
            // NewEntry's third argument is the length in hours: a start at 08:00 with 4 gives the
            // end of 12:00 that the read-back expects.
            var entry = NewEntry(job, Day.AddHours(8), 4, "first");
            (entry.Type, entry.Costcenter, entry.SubCostcenter) = (type, costcenter, sub);
            entry.Images = new ObservableCollection<FileInformation>
            {
                new FileInformation { Id = Guid.NewGuid(), OriginalFilename = "a.jpg" },
                new FileInformation { Id = Guid.NewGuid(), OriginalFilename = "b.jpg" },
            };
            // A second entry with the same job and type lets the counts below show that shared
            // objects are stored once, not once per entry.
            var other = NewEntry(job, Day.AddDays(1), 2);
            other.Type = type;
            var entries = Get<IRepository<TimeEntry>>();
            entries.Write(entry);
            entries.Write(other);

            var read = entries.Get(entry.Id);
            Assert.Equal(("first", Day.AddHours(8), Day.AddHours(12)), (read.Comment, read.StartTime, read.EndTime));
            Assert.Equal(("Work", "Site", "Sub", "Sub"), (read.Type.Description, read.Costcenter.Name, read.SubCostcenter.Name, read.Costcenter.SubCostcenters.Single().Name));
            Assert.Equal(new[] { "a.jpg", "b.jpg" }, read.Images.Select(i => i.OriginalFilename));
            // The job comes back with its company, the company settings and its working-time
            // model, so the entry read carries its whole job graph and not just a reference.
            Assert.Equal((job.Id, "ACME", 15), (read.Job.Id, read.Job.Company.Name, read.Job.Company.Settings.ClockInOutTimeSlice));
            Assert.Equal(TimeSpan.FromHours(17), read.Job.WorkingTimeModel.WorkingTimes.Single().ClockInOuts.Single().To);

            // Rewriting the read copy with one image fewer must update the stored row in place, so
            // the entry count stays at 2.
            read.Comment = "second";
            read.Images.RemoveAt(0);
            entries.Write(read);
            var updated = entries.Get(entry.Id);
            Assert.Equal("second", updated.Comment);
            Assert.Equal(new[] { "b.jpg" }, updated.Images.Select(i => i.OriginalFilename));
            Assert.Equal(2, entries.Count());
            // Two entries, yet one job and one type are counted, because both entries point at the
            // same job and type.
            Assert.Equal(1, Get<IRepository<Job>>().Count());
            Assert.Equal(1, Get<IRepository<TimeEntryType>>().Count());
            // Unlinking an image keeps it cached.
            Assert.Equal(2, Get<IRepository<FileInformation>>().Count());
        }

        /// <summary>
        /// Entries on days 0, 1, 2, 3 and 5 run from 08:00 to 12:00, and the filter runs from day 1
        /// to day 3 at 06:00. Day 3's entry starts two hours after ToDate yet is kept, so the
        /// filter takes the whole ToDate day, while day 0 and day 5 fall outside.
        /// </summary>
        [Theory]
        [InlineData(1, 3, 1, 2, 3)]
        public void TimeEntryFilter_KeepsTheEntriesOfTheDays_ToDateIncluded(int from, int to, params int[] expected)
        {
            var job = NewJob(Day);
            var entries = Get<IRepository<TimeEntry>>();
            entries.Write(new[] { 0, 1, 2, 3, 5 }.Select(day => NewEntry(job, Day.AddDays(day).AddHours(8), 4, day.ToString())).ToArray());

            var filter = Get<IFilterTimeEntry>();
            (filter.FromDate, filter.ToDate) = (Day.AddDays(from), Day.AddDays(to).AddHours(6));
            Assert.Equal(expected, entries.Get(filter).Select(e => int.Parse(e.Comment)).OrderBy(d => d));
            // Count(filter) must agree with the number of rows Get(filter) returns.
            Assert.Equal(expected.Length, entries.Count(filter));
        }

        [Fact]
        public void JobFilter_KeepsJobsOverlappingTheRange_OpenEndedIncluded()
        {
            // The range is Day to Day+5. ended finishes the day before, so it is out, and open
            // started earlier with no end, so it is in. within starts on the range's last day and
            // is kept, so the end bound is inclusive, and later starts the day after, so it is
            // out.
            var jobs = Get<IRepository<Job>>();
            var ended = NewJob(Day.AddDays(-30), Day.AddDays(-1));
            var open = NewJob(Day.AddDays(-30));
            var within = NewJob(Day.AddDays(5), Day.AddDays(40));
            var later = NewJob(Day.AddDays(6));
            jobs.Write(ended, open, within, later);

            var filter = Get<IFilterJob>();
            (filter.FromDate, filter.ToDate) = (Day, Day.AddDays(5));
            Assert.Equal(Ids(new[] { open, within }), Ids(jobs.Get(filter)));
        }

        [Fact]
        public void AmendmentFilter_KeepsTheStatus_AndMessagesShareTheirCachedUser()
        {
            // Each amendment gets its own UserInfo instance with the same username, so the
            // read-back shows that every message still resolves to a user with that display name.
            Amendment NewAmendment(AmendmentStatus status) => new Amendment
            {
                Id = Guid.NewGuid(),
                Status = status,
                StartTime = Day,
                EndTime = Day.AddHours(1),
                Messages = new List<AmendmentMessage> { new AmendmentMessage { Id = Guid.NewGuid(), Text = "?", User = new UserInfo { Username = "boss", DisplayName = "Boss" } } },
            };
            var amendments = Get<IRepository<Amendment>>();
            var open = new[] { NewAmendment(AmendmentStatus.Open), NewAmendment(AmendmentStatus.Open) };
            // The open amendments are written around an accepted one, so the filter must skip a
            // row in the middle rather than cut off a tail.
            amendments.Write(open[0], NewAmendment(AmendmentStatus.Accepted), open[1]);

            var filter = Get<IFilterAmendment>();
            filter.Status = AmendmentStatus.Open;
            var read = amendments.Get(filter);
            Assert.Equal(Ids(open), Ids(read));
            Assert.All(read, a => Assert.Equal("Boss", a.Messages.Single().User.DisplayName));
        }

        [Fact]
        public void Deleting_FlagsForSync_PurgeRemovesTheGiven_AndARemovedJobIsUnlinked()
        {
            var job = NewJob(Day);
            var synced = DateTime.UtcNow.AddHours(-1);
            // added leaves LastSynchronized unset and counts as added. clean was last modified at
            // the moment of its last sync and counts as neither. edited was modified five minutes
            // after its sync and counts as updated.
            var added = NewEntry(job, Day, 1);
            var clean = NewEntry(job, Day, 1);
            var edited = NewEntry(job, Day, 1);
            (clean.LastModified, clean.LastSynchronized) = (synced, synced);
            (edited.LastModified, edited.LastSynchronized) = (synced.AddMinutes(5), synced);
            var entries = Get<IRepository<TimeEntry>>();
            entries.Write(added, clean, edited);
            Assert.Equal(Ids(new[] { added, edited }), Ids(entries.GetAllAddedOrUpdated()));

            // Delete only sets the Deleted flag: the row stays readable by id, drops out of the
            // count without deleted rows (2 of 3), and becomes pending for sync.
            entries.Delete(clean);
            Assert.True(entries.Get(clean.Id).Deleted);
            // Count(includeDeleted) of the repository class, which the interface does not carry.
            int CountOf(bool includeDeleted) => (int)entries.GetType().GetMethod("Count", new[] { typeof(bool) }).Invoke(entries, new object[] { includeDeleted });
            Assert.Equal((2, 3), (CountOf(false), CountOf(true)));
            Assert.Equal(Ids(new[] { added, clean, edited }), Ids(entries.GetAllAddedOrUpdated()));

            // PurgeDeleted removes the rows it is given whether or not they were flagged: added
            // was never deleted but goes as well.
            entries.PurgeDeleted(clean, added);
            Assert.Equal(Ids(new[] { edited }), Ids(entries.GetAll()));

            // A job without working-time model or holiday calendar is deleted as well.
            var bare = NewJob(Day);
            (bare.WorkingTimeModel, bare.HolidayCalendar) = (null, null);
            Get<IRepository<Job>>().Write(bare);
            // After both jobs are deleted, no job is counted and the remaining entry reads back
            // with a null Job.
            Get<IRepository<Job>>().Delete(job, bare);
            Assert.Equal(0, Get<IRepository<Job>>().Count());
            Assert.Null(entries.Get(edited.Id).Job);
        }

        [Fact]
        public void TheFile_IsReadBackByAFreshStore()
        {
            var job = NewJob(Day);
            var kept = new[] { NewEntry(job, Day, 2), NewEntry(job, Day.AddDays(1), 3) };
            var purged = NewEntry(job, Day, 1);
            var entries = Get<IRepository<TimeEntry>>();
            entries.Write(kept[0], purged, kept[1]);
            // The purged entry is gone before the file is copied, so the store opened from the
            // copy must hold only the two kept entries.
            entries.PurgeDeleted(purged);

            // Bob's database was never opened in this process: his store comes from the file.
            var file = DatabaseFile;
            User.User = new UserInformation { Username = "bob", OnServer = "srv" };
            // The source path is taken before User changes and the target after, so the first
            // user's file becomes the one the new store opens.
            File.Copy(file, DatabaseFile);
            Assert.Equal(Ids(kept), Ids(entries.GetAll()));
            Assert.Equal(kept[1].EndTime, entries.Get(kept[1].Id).EndTime);
            Assert.Equal(job.Id, Get<IRepository<Job>>().GetAll().Single().Id);
            // The entries still link to the one stored job.
            job.StartDate = Day.AddDays(-1);
            // Rewriting the job with an earlier start must show through every kept entry, so
            // entries get their job from the job store and not from a copy saved with them.
            Get<IRepository<Job>>().Write(job);
            Assert.All(kept, e => Assert.Equal(job.StartDate, entries.Get(e.Id).Job.StartDate));
        }

        [Fact]
        public void ADatabaseThatFailsToOpen_IsDeletedAndMadeAnew()
        {
            // The folder is created first so the text can be written where the store expects its
            // file; opening must fail, drop the file and leave an empty store that still accepts
            // writes.
            Directory.CreateDirectory(Folder);
            File.WriteAllText(DatabaseFile, "not a database");
            var entries = Get<IRepository<TimeEntry>>();
            Assert.Empty(entries.GetAll());

            var entry = NewEntry(NewJob(Day), Day, 1);
            entries.Write(entry);
            Assert.Equal(entry.Id, entries.GetAll().Single().Id);
        }

        [Fact]
        public void AnOlderDatabase_IsMigrated_DurationsRecalculated()
        {
            var entry = NewEntry(NewJob(Day), Day.AddHours(9), 2);
            entry.Type = new TimeEntryType { Id = Guid.NewGuid(), IsProductive = true };
            var entries = Get<IRepository<TimeEntry>>();
            entries.Write(entry);
            // The written file is text with a SchemaVersion field; changing its value to 2 and
            // placing it at the new user's DatabaseFile makes the store open it as an older
            // version.
            var older = File.ReadAllText(DatabaseFile).Replace("\"SchemaVersion\":6", "\"SchemaVersion\":2");
            User.User = new UserInformation { Username = "bob", OnServer = "srv" };
            File.WriteAllText(DatabaseFile, older);

            // The expected values are the same entry with UseOptionalBreaks set and UpdateDuration
            // rerun, so matching them shows that migration from version 2 sets the flag and
            // recalculates Duration and Breaks.
            entry.UseOptionalBreaks = true;
            entry.UpdateDuration();
            // Rules out a match where both durations are zero.
            Assert.NotEqual(0m, entry.Duration);
            var read = entries.Get(entry.Id);
            Assert.Equal((entry.Duration, entry.Breaks, true), (read.Duration, read.Breaks, read.UseOptionalBreaks));
        }
    }
}
