/*
 * Declares a sync runner: AddTask takes one or more tasks, optionally with a completion callback,
 * and Run executes asynchronously, with SyncStarted carrying an int and SyncEnded marking the end.
 */
using System;
using System.Threading.Tasks;

namespace Selnotor.DataModels.Services
{
    public interface ISyncService
    {
        int TaskCount { get; }
        bool IsSyncing { get; }

        event EventHandler<int> SyncStarted;
        event EventHandler SyncEnded;

        void AddTask(params ISyncTask[] tasks);
        void AddTask(Action completedCallback, params ISyncTask[] tasks);

        Task Run();
    }
}
