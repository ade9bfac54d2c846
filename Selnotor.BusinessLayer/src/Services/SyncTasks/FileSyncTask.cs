/*
 * Fetches the contents of specific files from the server into the local file cache. The ids given
 * to the constructor are processed in order, and ids already in the cache are skipped. Each
 * remaining id is downloaded, stored and unlocked, and its FileInformation record is stamped and
 * rewritten.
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
    public sealed class FileSyncTask : SyncTaskBase
    {
        public FileSyncTask( params Guid[] ids )
        {
            this.ids = ids;
        }

        public override SyncDirection Direction => SyncDirection.ToClient;
        public override SyncPriority Priority => SyncPriority.Low;
        private readonly Guid[] ids;

        public override async Task Run()
        {
            var repository   = Mvx.IoCProvider.Resolve<IRepository<FileInformation>>();
            var fileService  = Mvx.IoCProvider.Resolve<IFileCacheService>();
            var webRepository = Mvx.IoCProvider.Resolve<IFileWebRepository>();
            foreach ( var id in ids )
            {
                if ( fileService.Files.Contains( id ) ) continue;

                var fileData  = await webRepository.Retrieve( id );
                var info      = repository.Get( id );
                // The file is cached only when the server returned data and the local record is
                // not marked Deleted; otherwise nothing is stored or written for this id.
                var undeleted = fileData != null && !info.Deleted;

                if ( undeleted )
                {
                    await fileService.Add( id, fileData );
                    fileService.Unlock( id );

                    info.LastSynchronized = SyncTime;
                    info.LastModified     = SyncTime;
                    repository.Write( info );
                }

                // Runs after every id that was not skipped, not once at the end.
                await fileService.PurgeDeleted();
            }
        }
    }
}
