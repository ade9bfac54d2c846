/*
 * Downloads all jobs and writes them to the local cache. Every object that GetAllObjects yields
 * for each job gets the same SyncTime as both LastSynchronized and LastModified before the whole
 * array is written. No deletion handling is done, and a null or empty response writes nothing.
 */
using System.Threading.Tasks;
using MvvmCross;
using Selnotor.DataCache;
using Selnotor.DataModels.Extensions;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;
using Selnotor.WebBackend;

namespace Selnotor.BusinessLayer.Services.SyncTasks
{
    public sealed class JobsSyncTask : SyncTaskBase
    {
        public override SyncDirection Direction => SyncDirection.ToClient;

        public override SyncPriority Priority => SyncPriority.High;

        public override async Task Run()
        {
            var webData = await Mvx.IoCProvider.Resolve<IWebRepository<Job>>().RequestData();
            if ( webData == null || webData.Length == 0 ) return;

            foreach ( var job in webData )
            {
                foreach ( var model in job.GetAllObjects() )
                {
                    model.LastSynchronized = SyncTime;
                    model.LastModified     = SyncTime;
                }
            }

            var repository = Mvx.IoCProvider.Resolve<IRepository<Job>>();
            repository.Write( webData );
        }
    }
}
