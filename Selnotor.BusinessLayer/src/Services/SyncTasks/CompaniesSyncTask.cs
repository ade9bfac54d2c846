using System.Threading.Tasks;
using MvvmCross;
using Selnotor.DataCache;
using Selnotor.DataModels.Extensions;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;
using Selnotor.WebBackend;

namespace Selnotor.BusinessLayer.Services.SyncTasks
{
    /// <summary>
    /// Pulls all companies and writes them to the cache; it never removes companies locally.
    /// </summary>
    public sealed class CompaniesSyncTask : SyncTaskBase
    {
        public override SyncDirection Direction => SyncDirection.ToClient;

        // Jobs and time entries are linked to the cached companies and cost centres, so companies
        // come down first, with the other master data.
        public override SyncPriority Priority => SyncPriority.High;

        public override async Task Run()
        {
            var companies = await Mvx.IoCProvider.Resolve<IWebRepository<Company>>().RequestData();
            if ( companies == null || companies.Length == 0 ) return;

            foreach ( var company in companies )
            {
                // GetAllObjects walks the nested objects too, so child records get the same sync
                // stamp as their company.
                foreach ( var model in company.GetAllObjects() )
                {
                    model.LastSynchronized = SyncTime;
                    model.LastModified     = SyncTime;
                }
            }

            var repository = Mvx.IoCProvider.Resolve<IRepository<Company>>();
            repository.Write( companies );
        }
    }
}
