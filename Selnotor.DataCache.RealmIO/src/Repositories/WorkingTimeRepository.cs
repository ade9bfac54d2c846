/*
 * Stores working times through the typed upsert, so each write also syncs the list of clock-in and
 * clock-out entries by id. Deletion removes each working time together with those entries.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Realms;
using Selnotor.DataCache.RealmIO.Models;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Repositories
{
    internal sealed class WorkingTimeRepository : Repository<WorkingTime, WorkingTimeCache>
    {
        public WorkingTimeRepository(IRealmIODatabaseService databaseService, ILoggerFactory logProvider, IMapper mapper)
            : base(databaseService, logProvider, mapper)
        {
        }

        protected override void WriteInternal(Realm realm, params WorkingTime[] elements)
        {
            foreach (WorkingTime element in elements)
            {
                RepositoryHelper.CreateOrUpdate(Mapper, realm, element);
            }
        }

        /// <summary>
        /// Unlike the model overload, this helper iterates ClockInOuts without a null check, so
        /// each element must be non-null.
        /// </summary>
        protected override void DeleteInternal(Realm realm, params WorkingTime[] elements)
        {
            foreach (WorkingTime element in elements)
            {
                RepositoryHelper.Delete(realm, element);
            }
        }
    }
}
