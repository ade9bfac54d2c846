/*
 * Caches cost centers in Realm through the generic Repository. Each element is written with
 * RepositoryHelper.CreateOrUpdate using the mapper and deleted with RepositoryHelper.Delete given
 * only the Realm and element. Querying, purging and counting come from the base class.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Realms;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Repositories
{
    internal sealed class CostcenterRepository : Repository<Costcenter, Models.CostcenterCache>
    {
        public CostcenterRepository(IRealmIODatabaseService databaseService, ILoggerFactory logProvider, IMapper mapper)
            : base(databaseService, logProvider, mapper)
        {
        }

        protected override void WriteInternal(Realm realm, params Costcenter[] elements)
        {
            foreach (var element in elements)
            {
                RepositoryHelper.CreateOrUpdate(Mapper, realm, element);
            }
        }

        /// <summary>
        /// Deletion works on the domain element directly, so the mapper is not involved; an empty
        /// array removes nothing.
        /// </summary>
        protected override void DeleteInternal(Realm realm, params Costcenter[] elements)
        {
            foreach (var element in elements)
            {
                RepositoryHelper.Delete(realm, element);
            }
        }
    }
}
