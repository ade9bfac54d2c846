/*
 * Propagates deletions of files that already exist on the server. Pending FileInformation records
 * that are marked Deleted and were synchronised before are deleted on the server one at a time and
 * unlocked in the file cache. They are then purged from the repository, after which the cache
 * purges its deleted files.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using Selnotor.DataCache;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;
using Selnotor.WebBackend;

namespace Selnotor.BusinessLayer.Services.SyncTasks
{
    public sealed class FileUploadDeleteSyncTask : SyncTaskBase
    {
        public override SyncDirection Direction => SyncDirection.ToServer;
        public override SyncPriority Priority => SyncPriority.Normal;

        public override async Task Run()
        {
            var fileService  = Mvx.IoCProvider.Resolve<IFileCacheService>();
            var repository   = Mvx.IoCProvider.Resolve<IRepository<FileInformation>>();
            var webRepository = Mvx.IoCProvider.Resolve<IFileWebRepository>();

            var allAddedOrUpdated = repository.GetAllAddedOrUpdated();
            // When nothing is pending, the cache purge at the end is skipped as well.
            if ( allAddedOrUpdated.Count <= 0 ) return;

            // Deleted records without LastSynchronized never reached the server;
            // FileUploadSyncTask purges those locally instead.
            var deleted = allAddedOrUpdated
               .Where( entry => entry.Deleted && entry.LastSynchronized.HasValue )
               .ToList();

            if ( deleted.Count > 0 )
            {
                var deleteIds = deleted.Select( entry => entry.Id );
                foreach ( var deleteId in deleteIds )
                {
                    await webRepository.Delete( deleteId );
                    fileService.Unlock( deleteId );
                }

                repository.PurgeDeleted( deleted.ToArray() );
            }

            await fileService.PurgeDeleted();
        }
    }
}
