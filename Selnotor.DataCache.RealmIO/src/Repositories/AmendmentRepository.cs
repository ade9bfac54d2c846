/*
 * Caches amendments in Realm. Each element is written through RepositoryHelper.CreateOrUpdate with
 * the mapper. Of the repositories shown, this is the only one that also passes the mapper to
 * RepositoryHelper.Delete. Queries and counting come from the base Repository.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Realms;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Repositories
{
    internal sealed class AmendmentRepository : Repository<Amendment, Models.AmendmentCache>
    {
        public AmendmentRepository(IRealmIODatabaseService databaseService, ILoggerFactory logProvider, IMapper mapper)
            : base(databaseService, logProvider, mapper)
        {
        }

        /// <summary>
        /// The Realm comes from the caller, and each element is handled by its own helper call, so
        /// an empty array writes nothing.
        /// </summary>
        protected override void WriteInternal(Realm realm, params Amendment[] elements)
        {
            foreach (var element in elements)
            {
                RepositoryHelper.CreateOrUpdate(Mapper, realm, element);
            }
        }

        /// <summary>
        /// The mapper is passed along here, so deletion works from the mapped cache form of each
        /// amendment.
        /// </summary>
        protected override void DeleteInternal(Realm realm, params Amendment[] elements)
        {
            foreach (var element in elements)
            {
                RepositoryHelper.Delete(Mapper, realm, element);
            }
        }
    }
}
