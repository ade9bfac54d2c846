/*
 * Holds the shared state and completion handling for the sync tasks. Subclasses supply Direction,
 * Priority and Run, while this base records errors, marks completion and raises Finished.
 */
using System;
using System.Threading.Tasks;
using Selnotor.DataModels.Services;

namespace Selnotor.BusinessLayer.Services.SyncTasks
{
    public abstract class SyncTaskBase : ISyncTask
    {
        private DateTime? syncTime;

        public abstract SyncDirection Direction { get; }

        public abstract SyncPriority Priority { get; }

        public abstract Task Run();

        public DateTime SyncTime
        {
            get
            {
                // Set on first read and kept, so every stamp made by one task instance uses the
                // same instant.
                if ( !syncTime.HasValue ) syncTime = DateTime.UtcNow;

                return syncTime.Value;
            }
        }

        public bool Completed { get; protected set; }

        public Exception Error { get; protected set; }

        public virtual void OnFinished()
        {
            // Completed becomes true only if OnError recorded no error before this call.
            if ( Error is null ) Completed = true;

            Finished?.Invoke( this, EventArgs.Empty );
        }

        public void OnError( Exception ex )
        {
            Error     = ex;
            Completed = false;
        }

        public event EventHandler Finished;
    }
}
