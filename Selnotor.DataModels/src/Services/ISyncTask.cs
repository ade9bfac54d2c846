/*
 * Declares one unit of sync work: Run performs it asynchronously, OnFinished and OnError take the
 * outcome, and Priority and Direction classify the task.
 */
using System;
using System.Threading.Tasks;

namespace Selnotor.DataModels.Services
{
    public interface ISyncTask
    {
        bool Completed { get; }
        Exception Error { get; }

        SyncPriority Priority { get; }
        SyncDirection Direction { get; }

        Task Run();
        void OnFinished();
        void OnError(Exception ex);
    }
}
