/*
 * Tests the sync service's task queue and a full sync against the server. The first test queues
 * steps that record their names, then checks the run order, the completion callback and the
 * emptied queue. The second test logs in, runs a forced sync, and compares local repository ids
 * with the server's for several model types. Sync is public and static so that other test classes
 * can reuse it after Host.Login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selnotor.BusinessLayer.Services.SyncTasks;
using Selnotor.DataCache;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;
using Selnotor.WebBackend;
using Xunit;

namespace Selnotor.Tests.BusinessLayer
{
    public sealed class SyncTests : AppTest
    {
        [Fact]
        public async Task TasksRunUploadsFirstThenByPriorityAndAFailedOneOnceMoreAtTheEnd()
        {
            var ran = new List<string>();
            var done = false;
            var sync = Host.Resolve<ISyncService>();

            sync.AddTask(() => done = true,
                new Step(ran, "get normal", SyncDirection.ToClient, SyncPriority.Normal),
                new Step(ran, "put low", SyncDirection.ToServer, SyncPriority.Low),
                new Step(ran, "get high", SyncDirection.ToClient, SyncPriority.High),
                new Step(ran, "put high, fails once", SyncDirection.ToServer, SyncPriority.High),
                new Step(ran, "put normal", SyncDirection.ToServer, SyncPriority.Normal));
            await sync.Run();

            // Uploads (ToServer) run before downloads, and within each direction High runs before
            // Normal, then Low. The high upload throws on its first run and is run once more after
            // the rest, where it succeeds.
            Assert.Equal(new[] { "put high, fails once", "put normal", "put low", "get high", "get normal", "put high, fails once" }, ran);
            Assert.True(done);
            // After the failed task's successful rerun, nothing is left queued.
            Assert.Equal(0, sync.TaskCount);
        }

        [Fact]
        public async Task FullSyncFetchesTheUsersDataFromTheServer()
        {
            await Host.Login();
            await Sync(Host);

            await SameAsServer<Company>();
            await SameAsServer<Job>();
            await SameAsServer<TimeEntryType>();
            await SameAsServer<Amendment>();
            var entries = await SameAsServer<TimeEntry>();
            // Every synced time entry must reference a job whose working time model was loaded
            // along with it.
            Assert.All(entries, entry => Assert.NotNull(entry.Job.WorkingTimeModel));
        }

        /// <summary>Queues a full download and upload, as the app's sync timer does, and runs it.</summary>
        public static async Task Sync(AppHost host)
        {
            // Queues the forced sync tasks; Run only executes what is already queued, so this call
            // must come first.
            SyncTaskHelper.SyncWithServerForced();
            await host.Resolve<ISyncService>().Run();
        }

        private async Task<List<T>> SameAsServer<T>() where T : class, IGuidModel
        {
            var local = Host.Resolve<IRepository<T>>().GetAll().ToList();
            var server = await Host.Resolve<IWebRepository<T>>().RequestData();
            Assert.NotEmpty(local);
            // Both id lists are sorted, so the two repositories' ordering does not matter, but a
            // missing or extra id fails the test.
            Assert.Equal(server.Select(s => s.Id).OrderBy(id => id), local.Select(l => l.Id).OrderBy(id => id));
            return local;
        }

        private sealed class Step : SyncTaskBase
        {
            private readonly List<string> ran;
            private readonly string name;

            public Step(List<string> ran, string name, SyncDirection direction, SyncPriority priority)
            {
                (this.ran, this.name, Direction, Priority) = (ran, name, direction, priority);
            }

            public override SyncDirection Direction { get; }

            public override SyncPriority Priority { get; }

            public override Task Run()
            {
                ran.Add(name);
                // Only a step whose name ends in "fails once" throws, and only on its first run.
                // The count includes the name just added, so it is 1 the first time and 2 on the
                // rerun.
                return name.EndsWith("fails once") && ran.Count(n => n == name) == 1 ? throw new Exception(name) : Task.CompletedTask;
            }
        }
    }
}
