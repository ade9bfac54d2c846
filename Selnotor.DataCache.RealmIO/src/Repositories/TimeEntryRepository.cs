/*
 * Stores time entries through the full time-entry upsert, so each write also links the cost
 * center, sub cost center, type and job and syncs the images. Deletion handles each entry alone
 * and leaves its linked objects in place.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Realms;
using Selnotor.DataCache.RealmIO.Models;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Repositories
{
    internal sealed class TimeEntryRepository : Repository<TimeEntry, TimeEntryCache>
    {
        public TimeEntryRepository(IRealmIODatabaseService databaseService, ILoggerFactory logProvider, IMapper mapper)
            : base(databaseService, logProvider, mapper)
        {
        }

        protected override void WriteInternal(Realm realm, params TimeEntry[] elements)
        {
            foreach (TimeEntry element in elements)
            {
                RepositoryHelper.CreateOrUpdate(Mapper, realm, element);
            }
        }

        protected override void DeleteInternal(Realm realm, params TimeEntry[] elements)
        {
            foreach (TimeEntry element in elements)
            {
                RepositoryHelper.Delete(realm, element);
            }
        }
    }
}
