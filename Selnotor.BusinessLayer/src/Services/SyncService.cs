/*
 * Keeps a queue of sync tasks and runs them one after another on a background pass, with a single
 * retry for each task. AddTask merges new tasks into the queue, sorts it, and asks the platform to
 * start its background service when a data connection exists. The platform is expected to call
 * Run, which drains the queue until it is empty or the connection drops. Completion callbacks fire
 * once every task added with them has a finished run. The running flag and the lock are static, so
 * only one Run proceeds across all instances.
 */
namespace Selnotor.BusinessLayer.Services
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Logging;

    using Selnotor.DataModels.Services;

    public sealed class SyncService : ISyncService
    {
        public SyncService(
            IPlatformTasksService platformTasksService,
            IPlatformNetworkStatusService networkStatusService,
            ILoggerFactory logProvider)
        {
            this.log = logProvider.CreateLogger<SyncService>();
            this.enqueuedTasks = new Queue<SyncTaskContext>(32);
            this.endedCallbacks = new List<Tuple<List<SyncTaskContext>, Action>>();
            this.platformTasksService = platformTasksService;
            this.networkStatusService = networkStatusService;
            // The background service restarts only when data connectivity returns and queued tasks
            // remain; the tasks a dropped connection left behind get picked up here.
            this.networkStatusService.NetworkStatusChanged += (sender, service) =>
            {
                if (!service.IsDataConnected || this.TaskCount <= 0)
                {
                    return;
                }

                this.log.LogInformation("Regained network connection, starting sync.");
                this.platformTasksService.StartBackgroundService();
            };
        }

        public event EventHandler<int> SyncStarted;

        public event EventHandler SyncEnded;

        /// <summary>
        /// This reads the static flag, so it reports a run started through any instance.
        /// </summary>
        public bool IsSyncing => SyncIsRunning;

        public int TaskCount
        {
            get
            {
                lock (SyncRoot)
                {
                    return this.enqueuedTasks.Count;
                }
            }
        }

        public void AddTask(Action completedCallback, params ISyncTask[] tasks)
        {
            // With no tasks there is nothing to wait for, so the callback runs at once on the
            // caller's thread.
            if (tasks == null || tasks.Length == 0)
            {
                completedCallback?.Invoke();
                return;
            }

            var enqueuedContexts = tasks.Select(s => new SyncTaskContext(s)).ToList();

            if (completedCallback != null)
            {
                lock (this.endedCallbacks)
                {
                    // The callback keeps its own copy of the new contexts. The line after this
                    // block appends the existing queue to enqueuedContexts, which would otherwise
                    // make the callback wait for older tasks too.
                    this.endedCallbacks.Add(
                        new Tuple<List<SyncTaskContext>, Action>(
                            new List<SyncTaskContext>(enqueuedContexts),
                            completedCallback));
                }
            }

            lock (SyncRoot)
            {
                enqueuedContexts.AddRange(this.enqueuedTasks);

                // Contexts are ordered by the sum of the two enum values, so a task summing to 1
                // runs before one summing to 2. OrderBy is stable, and new tasks come first in the
                // list, so they precede older tasks with an equal key.
                var sortedList = enqueuedContexts.OrderBy(stc => (int)stc.Task.Direction + (int)stc.Task.Priority).ToList();

                this.enqueuedTasks = new Queue<SyncTaskContext>(sortedList);
            }

            foreach (var syncTask in tasks)
            {
                this.log.LogInformation("Enqueued Task \'{0}\' on SyncService.", syncTask.GetType().FullName);
            }

            // Without a connection the tasks just wait; the NetworkStatusChanged handler starts
            // the service later.
            if (this.networkStatusService.IsDataConnected)
            {
                this.platformTasksService.StartBackgroundService();
            }
        }

        public void AddTask(params ISyncTask[] tasks)
        {
            this.AddTask(null, tasks);
        }

        public async Task Run()
        {
            lock (SyncRoot)
            {
                // The flag is checked and set inside one lock, so a concurrent second call returns
                // at once instead of dequeuing alongside the first.
                if (SyncIsRunning)
                {
                    this.log.LogInformation("already hard at work, leave me alone!");
                    return;
                }

                SyncIsRunning = true;
            }

            try
            {
                this.OnSyncStarted(this.TaskCount);

                while (this.TaskCount > 0)
                {
                    if (!this.networkStatusService.IsDataConnected)
                    {
                        this.log.LogInformation("Network connection lost, stopping sync.");
                        // The remaining tasks stay queued for the next Run.
                        break;
                    }

                    SyncTaskContext taskContext;

                    lock (SyncRoot)
                    {
                        taskContext = this.enqueuedTasks.Dequeue();
                    }

                    this.ProcessTask(taskContext);

                    this.CheckEndedCallbacks();
                }
            }
            finally
            {
                // The finally block clears the flag and raises SyncEnded even when a task or
                // callback throws, so a later Run is not locked out.
                this.CheckEndedCallbacks();
                SyncIsRunning = false;
                this.OnSyncEnded();
            }
        }

        /// <summary>
        /// RetryCount starts at 0, so each task gets at most two attempts.
        /// </summary>
        private const int RetryTimes = 1;

        /// <summary>
        /// Static, so only one Run proceeds across all instances; checked and set under SyncRoot.
        /// </summary>
        private static bool SyncIsRunning;

        private static readonly object SyncRoot = new object();

        /// <summary>
        /// This list is locked on itself, separately from SyncRoot.
        /// </summary>
        private readonly List<Tuple<List<SyncTaskContext>, Action>> endedCallbacks;

        private readonly ILogger log;

        private readonly IPlatformNetworkStatusService networkStatusService;

        private readonly IPlatformTasksService platformTasksService;

        private Queue<SyncTaskContext> enqueuedTasks;

        /// <summary>
        /// The task runs on the thread pool while this thread blocks for up to 15 minutes. A fault
        /// surfaces from Wait as an exception, and a timeout is turned into one, so both go through
        /// the retry path. A timed-out task is not stopped.
        /// </summary>
        private void ProcessTask(SyncTaskContext taskContext)
        {
            this.log.LogInformation("Running Task \'{0}\'.", taskContext.Task.GetType().FullName);

            try
            {
                var currentTask = Task.Run(
                    async () =>
                        {
                            await taskContext.Task
                                .Run()
                                .ConfigureAwait(false);
                        });

                // This is set before waiting so that CheckEndedCallbacks can see the run even if
                // it fails.
                taskContext.LastRunningTask = currentTask;

                currentTask.Wait(TimeSpan.FromMinutes(15));

                if (!currentTask.IsCompleted)
                {
                    throw new Exception("Task Failed.");
                }

                this.log.LogInformation("Success Task \'{0}\'.", taskContext.Task.GetType().FullName);
            }
            catch (Exception ex)
            {
                taskContext.Task.OnError(ex);

                this.log.LogError(ex, "Error while running Task \'{0}\'.", taskContext.Task.GetType().FullName);

                if (taskContext.RetryCount < RetryTimes)
                {
                    // A retried context goes to the back of the queue without being re-sorted.
                    taskContext.RetryCount++;

                    taskContext.Task.OnError(null); // Reset Error Status for another try.

                    this.log.LogDebug(
                        "Reenqueued task \'{0}\' for times: \'{1}\'.",
                        taskContext.Task.GetType().FullName,
                        taskContext.RetryCount);

                    lock (SyncRoot)
                    {
                        this.enqueuedTasks.Enqueue(taskContext);
                    }
                }
            }
            finally
            {
                // OnFinished follows every attempt, including ones that will be retried.
                taskContext.Task.OnFinished();
            }
        }

        /// <summary>
        /// The list is copied under the lock so that callbacks can be removed while it is being
        /// walked. A context counts as done once its LastRunningTask has finished, which also holds
        /// for a context waiting to be retried.
        /// </summary>
        private void CheckEndedCallbacks()
        {
            List<Tuple<List<SyncTaskContext>, Action>> working;

            lock (this.endedCallbacks)
            {
                working = new List<Tuple<List<SyncTaskContext>, Action>>(this.endedCallbacks);
            }

            foreach (var tuple in working)
            {
                if (!tuple.Item1.All(
                    context => context.LastRunningTask != null
                               && (context.LastRunningTask.IsCompleted || context.LastRunningTask.IsFaulted
                                                                       || context.LastRunningTask.IsCanceled)))
                {
                    continue;
                }

                lock (this.endedCallbacks)
                {
                    tuple.Item2?.Invoke();
                    this.endedCallbacks.Remove(tuple);
                }
            }
        }

        private void OnSyncStarted(int e)
        {
            this.SyncStarted?.Invoke(this, e);
        }

        private void OnSyncEnded()
        {
            this.SyncEnded?.Invoke(this, EventArgs.Empty);
        }

        [DebuggerDisplay("{Task.Direction}>{Task.GetType().Name} [{RetryCount}]")]
        private sealed class SyncTaskContext
        {
            public SyncTaskContext(ISyncTask syncTask)
            {
                this.Task = syncTask;
                this.RetryCount = 0;
            }

            public ISyncTask Task { get; }

            public int RetryCount { get; set; }

            public Task LastRunningTask { get; set; }
        }
    }
}
