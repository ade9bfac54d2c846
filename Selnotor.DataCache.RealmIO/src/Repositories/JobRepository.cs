/*
 * Caches jobs in Realm through the generic Repository. Writes map each job with the mapper in
 * RepositoryHelper.CreateOrUpdate, and deletes pass only the Realm and job to
 * RepositoryHelper.Delete. Queries, purging and counting are inherited.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Realms;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Repositories
{
    internal sealed class JobRepository : Repository<Job, Models.JobCache>
    {
        public JobRepository(IRealmIODatabaseService databaseService, ILoggerFactory logProvider, IMapper mapper)
            : base(databaseService, logProvider, mapper)
        {
        }

        protected override void WriteInternal(Realm realm, params Job[] elements)
        {
            foreach (var element in elements)
            {
                RepositoryHelper.CreateOrUpdate(Mapper, realm, element);
            }
        }

        /// <summary>
        /// An empty array performs no deletions.
        /// </summary>
        protected override void DeleteInternal(Realm realm, params Job[] elements)
        {
            foreach (var element in elements)
            {
                RepositoryHelper.Delete(realm, element);
            }
        }
    }
}
