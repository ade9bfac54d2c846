/*
 * Caches holiday calendars in Realm on top of the generic Repository. Writes go element by element
 * through RepositoryHelper.CreateOrUpdate with the mapper, and deletes through
 * RepositoryHelper.Delete with just the Realm and element. Queries for unsynchronized rows,
 * purging and counting are inherited.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Realms;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Repositories
{
    internal sealed class HolidayCalendarRepository : Repository<HolidayCalendar, Models.HolidayCalendarCache>
    {
        public HolidayCalendarRepository(IRealmIODatabaseService databaseService, ILoggerFactory logProvider, IMapper mapper)
            : base(databaseService, logProvider, mapper)
        {
        }

        protected override void WriteInternal(Realm realm, params HolidayCalendar[] elements)
        {
            foreach (var element in elements)
            {
                RepositoryHelper.CreateOrUpdate(Mapper, realm, element);
            }
        }

        /// <summary>
        /// One helper call per calendar and no mapper; an empty array leaves the Realm unchanged.
        /// </summary>
        protected override void DeleteInternal(Realm realm, params HolidayCalendar[] elements)
        { 
            foreach (var element in elements)
            { 
                RepositoryHelper.Delete(realm, element);
            } 
        } 
    } 
}
