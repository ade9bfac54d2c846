/*
 * Caches holidays in Realm on top of the generic Repository. Each holiday is written with
 * RepositoryHelper.CreateOrUpdate using the mapper and deleted with RepositoryHelper.Delete given
 * only the Realm and element. Synchronization queries, purging and counting come from the base
 * class.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Realms;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Repositories
{
    internal sealed class HolidayRepository : Repository<Holiday, Models.HolidayCache>
    {
        public HolidayRepository(IRealmIODatabaseService databaseService, ILoggerFactory logProvider, IMapper mapper)
            : base(databaseService, logProvider, mapper)
        {
        }

        protected override void WriteInternal(Realm realm, params Holiday[] elements)
        {
            foreach (var element in elements)
            { 
                RepositoryHelper.CreateOrUpdate(Mapper, realm, element);
            }
        }

        /// <summary>
        /// One helper call per holiday, without the mapper; an empty array deletes nothing.
        /// </summary>
        protected override void DeleteInternal(Realm realm, params Holiday[] elements)
        { 
            foreach (var element in elements)
            { 
                RepositoryHelper.Delete(realm, element);
            } 
        }
    } 
}
