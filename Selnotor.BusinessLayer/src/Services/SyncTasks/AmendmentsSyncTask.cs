/*
 * Downloads all amendments from the server and makes the local cache mirror them. Server entries
 * are stamped with SyncTime, those flagged Deleted are purged, and the rest are written to the
 * repository. Local amendments that were synchronised before but are absent from the server list
 * are also treated as deleted. A null or empty server result leaves the cache untouched.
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
    public sealed class AmendmentsSyncTask : SyncTaskBase
    {
        public override SyncDirection Direction => SyncDirection.ToClient;

        public override SyncPriority Priority => SyncPriority.Normal;

        public override async Task Run()
        {
            var webAmendments = ( await Mvx.IoCProvider.Resolve<IWebRepository<Amendment>>().RequestData() )?.ToList();
            if ( webAmendments is null || webAmendments.Count <= 0 ) return;

            foreach ( var amendment in webAmendments.GetAllObjects() )
            {
                amendment.LastSynchronized = SyncTime;
                amendment.LastModified     = SyncTime;
            }

            var repository = Mvx.IoCProvider.Resolve<IRepository<Amendment>>();

            var deleted   = ( from entry in webAmendments where entry.Deleted select entry ).ToArray();
            var undeleted = ( from entry in webAmendments where !entry.Deleted select entry ).ToArray();

            // Check for deleted data
            var existing = repository.GetAll();
            if ( existing is not null )
            {
                var webDataIds   = ( from s in webAmendments select s.Id ).ToList();
                // Only entries with a LastSynchronized value count as missing, so
                // never-synchronised local amendments are kept. Example: local ids A
                // (synchronised) and B (never synchronised), and the server returns only C; A is
                // purged and B stays.
                var whereMissing = from w in existing where w.LastSynchronized.HasValue && !webDataIds.Contains( w.Id ) select w;

                deleted = deleted.Union( whereMissing ).ToArray();
            }

            // Remove deleted data
            if ( deleted.Length > 0 )
            {
                repository.PurgeDeleted( deleted );
            }

            // Update cache with data from server
            foreach ( var amendment in undeleted )
            {
                amendment.LastSynchronized = SyncTime;
            }

            repository.Write( undeleted );
        }
    }
}
