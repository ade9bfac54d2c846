/*
 * Stores working-time models through the typed upsert, which also syncs each model's working times
 * and their clock-in and clock-out entries. Deletion cascades the same way, flagging or removing
 * the model, its working times and their clock entries.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Realms;
using Selnotor.DataCache.RealmIO.Models;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Repositories
{
    internal sealed class WorkingTimeModelRepository : Repository<WorkingTimeModel, WorkingTimeModelCache>
    {
        public WorkingTimeModelRepository(IRealmIODatabaseService databaseService, ILoggerFactory logProvider, IMapper mapper)
            : base(databaseService, logProvider, mapper)
        {
        }

        protected override void WriteInternal(Realm realm, params WorkingTimeModel[] elements)
        {
            foreach (WorkingTimeModel element in elements)
            {
                RepositoryHelper.CreateOrUpdate(Mapper, realm, element);
            }
        }

        /// <summary>
        /// A null element is skipped by the helper's null guard.
        /// </summary>
        protected override void DeleteInternal(Realm realm, params WorkingTimeModel[] elements)
        {
            foreach (WorkingTimeModel element in elements)
            {
                RepositoryHelper.Delete(realm, element);
            }
        }
    }
}
