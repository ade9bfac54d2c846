/*
 * Pushes locally added or changed amendments to the server and reconciles the cache with what the
 * server sends back. The repository supplies the pending set, SaveData returns the server's
 * copies, and those are stamped, split by their Deleted flag, and either purged or written back
 * locally. Nothing is sent when no amendments are pending.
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
    public sealed class AmendmentUploadSyncTask : SyncTaskBase
    {
        public override SyncDirection Direction => SyncDirection.ToServer;

        public override SyncPriority Priority => SyncPriority.Normal;

        public override async Task Run()
        {
            var repository       = Mvx.IoCProvider.Resolve<IRepository<Amendment>>();
            var newOrChangedData = repository.GetAllAddedOrUpdated();
            if ( newOrChangedData.Count <= 0 ) return;

            var actualData = await Mvx.IoCProvider.Resolve<IWebRepository<Amendment>>().SaveData( newOrChangedData );

            // Both timestamps get the one SyncTime value, so every returned object shares the same
            // instant.
            foreach ( var amendment in actualData.GetAllObjects() )
            {
                amendment.LastSynchronized = SyncTime;
                amendment.LastModified     = SyncTime;
            }

            var deleted   = ( from entry in actualData where entry.Deleted select entry ).ToArray();
            var undeleted = ( from entry in actualData where !entry.Deleted select entry ).ToArray();

            if ( deleted.Length > 0 ) repository.PurgeDeleted( deleted );

            if ( undeleted.Length > 0 ) repository.Write( undeleted );
        }
    }
}
