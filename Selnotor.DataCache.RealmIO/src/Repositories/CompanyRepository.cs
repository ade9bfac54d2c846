/*
 * Caches companies in Realm through the generic Repository. Each element is written with
 * RepositoryHelper.CreateOrUpdate using the mapper and deleted with RepositoryHelper.Delete, which
 * takes only the Realm and the element. Querying, purging and counting are inherited.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Realms;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Repositories
{
    internal sealed class CompanyRepository : Repository<Company, Models.CompanyCache>
    {
        public CompanyRepository(IRealmIODatabaseService databaseService, ILoggerFactory logProvider, IMapper mapper)
            : base(databaseService, logProvider, mapper)
        {
        }

        protected override void WriteInternal(Realm realm, params Company[] elements)
        {
            foreach (var element in elements)
            {
                RepositoryHelper.CreateOrUpdate(Mapper, realm, element);
            }
        }

        /// <summary>
        /// One helper call per element, without the mapper; an empty array deletes nothing.
        /// </summary>
        protected override void DeleteInternal(Realm realm, params Company[] elements)
        {
            foreach (var element in elements)
            {
                RepositoryHelper.Delete(realm, element);
            }
        }
    }
}
