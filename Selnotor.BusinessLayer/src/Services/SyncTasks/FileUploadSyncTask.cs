/*
 * Uploads pending file contents and clears out files deleted before they ever reached the server.
 * Deleted records with no LastSynchronized are unlocked in the cache and purged from the
 * repository, and then the cache purges its deleted files. After that, each live record's cached
 * bytes are stored on the server and unlocked, and the records are stamped and written back.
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
    public sealed class FileUploadSyncTask : SyncTaskBase
    {
        public override SyncDirection Direction => SyncDirection.ToServer;
        public override SyncPriority Priority => SyncPriority.High;

        public override async Task Run()
        {
            var fileService   = Mvx.IoCProvider.Resolve<IFileCacheService>();
            var repository    = Mvx.IoCProvider.Resolve<IRepository<FileInformation>>();
            var webRepository = Mvx.IoCProvider.Resolve<IFileWebRepository>();

            var allAddedOrUpdated = repository.GetAllAddedOrUpdated();
            if ( allAddedOrUpdated.Count <= 0 ) return;

            var deleted = allAddedOrUpdated
               .Where( entry => entry.Deleted && !entry.LastSynchronized.HasValue )
               .ToArray();

            var notDeleted = allAddedOrUpdated
               .Where( entry => !entry.Deleted )
               .ToList();

            if ( deleted.Length != 0 )
            {
                foreach ( var file in deleted )
                {
                    fileService.Unlock( file.Id );
                }

                repository.PurgeDeleted( deleted );
            }

            await fileService.PurgeDeleted();

            foreach ( var file in notDeleted )
            {
                var fileData = await fileService.Get( file.Id );
                // A record whose cache lookup returns null is not uploaded, yet the loop below
                // still stamps it and writes it back with the others.
                if ( fileData == null ) continue;

                await webRepository.Store( file, fileData );
                fileService.Unlock( file.Id );
            }

            // Only LastSynchronized is set here; LastModified keeps its local value.
            foreach ( var file in notDeleted )
            {
                file.LastSynchronized = SyncTime;
            }

            repository.Write( notDeleted.ToArray() );
        }
    }
}
