/*
 * Sends local time entry changes to the server in three groups. Deleted entries that were never
 * synchronised are purged locally only. Deleted entries known to the server are deleted remotely
 * and purged only when the server confirms them. Live entries are saved, and whatever SaveData
 * returns is stamped with SyncTime and written back.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using Selnotor.DataCache;
using Selnotor.DataModels.Extensions;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;
using Selnotor.WebBackend;

namespace Selnotor.BusinessLayer.Services.SyncTasks
{
    public sealed class TimeEntriesUploadSyncTask : SyncTaskBase
    {
        public override SyncDirection Direction => SyncDirection.ToServer;

        public override SyncPriority Priority => SyncPriority.Normal;

        public override async Task Run()
        {
            var repository       = Mvx.IoCProvider.Resolve<IRepository<TimeEntry>>();
            var newOrChangedData = repository.GetAllAddedOrUpdated();
            if ( newOrChangedData.Count <= 0 ) return;

            var timeEntriesWebRepository = Mvx.IoCProvider.Resolve<IWebRepository<TimeEntry>>();

            // Sync deletion

            var deleted = newOrChangedData
                         .Where( entry => entry.Deleted && entry.LastSynchronized.HasValue )
                         .ToList();

            var temporaryDeleted = newOrChangedData
                                  .Where( entry => entry.Deleted && !entry.LastSynchronized.HasValue )
                                  .ToArray();

            var notDeleted = newOrChangedData
                            .Where( entry => !entry.Deleted )
                            .ToList();

            // remove all entries that are deleted and newer than server time
            if ( temporaryDeleted.Length != 0 ) repository.PurgeDeleted( temporaryDeleted );

            // upload all other data
            if ( deleted.Count > 0 )
            {
                // DeleteData returns the ids the server accepted; entries not in that list stay in
                // the repository, still marked Deleted. Example: two deletions are sent and one is
                // confirmed, so one entry is purged and the other remains pending.
                var deletedIds     = await timeEntriesWebRepository.DeleteData( from entry in deleted select entry.Id );
                var deletedEntries = from entry in deleted where deletedIds.Contains( entry.Id ) select entry;

                var removed = deletedEntries.ToArray();

                if ( removed.Length != 0 ) repository.PurgeDeleted( removed );
            }

            // Runs even when notDeleted is empty.
            var uploaded = await timeEntriesWebRepository.SaveData( notDeleted );

            // A null result stamps every entry read at the start, including the deleted ones
            // handled above, and writes them all back.
            if ( uploaded == null )
            {
                foreach ( var entry in newOrChangedData )
                {
                    entry.LastSynchronized = SyncTime;
                    entry.LastModified     = SyncTime;
                }

                repository.Write( newOrChangedData.ToArray() );

                return;
            }

            // An empty result writes nothing, so the live entries keep their previous timestamps.
            if ( uploaded.Length == 0 ) return;

            foreach ( var entry in uploaded )
            {
                entry.LastSynchronized = SyncTime;
                entry.LastModified     = SyncTime;
            }

            repository.Write( uploaded );
        }
    }
}
