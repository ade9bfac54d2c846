/*
 * Downloads all time entries and applies them to the local cache. Entries the server flags Deleted
 * are purged, and the rest are stamped with SyncTime and written. Local entries absent from the
 * server response are left alone, and an empty response changes nothing.
 */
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
    public sealed class TimeEntriesSyncTask : SyncTaskBase
    {
        public override SyncDirection Direction => SyncDirection.ToClient;

        public override SyncPriority Priority => SyncPriority.Normal;

        public override async Task Run()
        {
            var webData = ( await Mvx.IoCProvider.Resolve<IWebRepository<TimeEntry>>().RequestData() ).ToList();
            if ( webData.Count <= 0 ) return;

            var repository = Mvx.IoCProvider.Resolve<IRepository<TimeEntry>>();

            // Example: four server entries with one flagged Deleted give one purge and three
            // writes.
            var deleted   = ( from entry in webData where entry.Deleted select entry ).ToArray();
            var undeleted = ( from entry in webData where !entry.Deleted select entry ).ToArray();

            // Remove deleted data
            if ( deleted.Length > 0 )
            {
                repository.PurgeDeleted( deleted );
            }

            // Only entries that are kept get stamped, and only after the purge.
            foreach ( var timeEntry in undeleted )
            {
                timeEntry.LastSynchronized = SyncTime;
                timeEntry.LastModified     = SyncTime;
            }

            repository.Write( undeleted );
        }
    }
}
