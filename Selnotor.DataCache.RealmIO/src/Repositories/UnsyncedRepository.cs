/*
 * Generic Realm repository. Every public call opens its own session, and reads map cache objects
 * back to the domain type while that session is open. Each write or delete runs inside one write
 * transaction per call, and OnDataChanged is raised after the commit. Filters must be the
 * FilterBase for the same type pair. WriteInternal and DeleteInternal are the hooks: by default
 * they upsert or delete each element on its own by id, and subclasses override them to handle
 * nested graphs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Realms;
using Selnotor.DataCache.Repositories;
using Selnotor.DataCache.RealmIO.Models;
using Selnotor.DataCache.RealmIO.Repositories.Filters;
using Selnotor.DataModels;

namespace Selnotor.DataCache.RealmIO.Repositories
{
    internal class UnsyncedRepository<TDataType, TDataTypeCache> : DataChangedBase, IUnsyncedRepository<TDataType>
        where TDataType : class, IGuidModel
        where TDataTypeCache : RealmObject, IIdModel, new()
    {
        protected readonly IRealmIODatabaseService DatabaseService;
        protected readonly IMapper Mapper;

        /// <summary>
        /// The logger category is this generic class even when a subclass creates the instance.
        /// </summary>
        protected ILogger Log;

        public UnsyncedRepository(IRealmIODatabaseService databaseService, ILoggerFactory logProvider, IMapper mapper)
        {
            DatabaseService = databaseService;
            Log = logProvider.CreateLogger<UnsyncedRepository<TDataType, TDataTypeCache>>();
            Mapper = mapper;
        }

        /// <summary>
        /// A missing id gives a null cache object, which is passed to the mapper as it is. Mapping
        /// runs inside the using block, so the cache object is read while its session is still
        /// open.
        /// </summary>
        public TDataType Get(Guid id)
        {
            Log.LogDebug("Retrieving element with id '{0}' from '{1}'.", id, typeof(TDataTypeCache).Name);

            using (IRealmIODatabaseSessionContext context = DatabaseService.OpenSession())
            {
                var dbid = id.ToString();
                TDataTypeCache cache = context.Realm.Find<TDataTypeCache>(dbid);
                return Mapper.Map<TDataType>(cache);
            }
        }

        public List<TDataType> Get(IFilter<TDataType> filter)
        {
            Log.LogDebug("Retrieving filtered elements from '{0}'.", typeof(TDataTypeCache).Name);

            // Any other IFilter implementation, and null, fail this pattern and throw, so a filter
            // built for another cache type is never applied to this query.
            if (!(filter is FilterBase<TDataType, TDataTypeCache> realmFilter))
            {
                throw new InvalidOperationException("Wrong filter object used.");
            }

            using (IRealmIODatabaseSessionContext context = DatabaseService.OpenSession())
            {
                IQueryable<TDataTypeCache> cache = realmFilter.ConstructFilter(context.Realm.All<TDataTypeCache>());
                // The mapper enumerates the query here, inside the session, so the list is built
                // before the session closes.
                return Mapper.Map<List<TDataType>>(cache);
            }
        }

        public List<TDataType> GetAll()
        {
            Log.LogDebug("Retrieving all elements from '{0}'.", typeof(TDataTypeCache).Name);

            using (IRealmIODatabaseSessionContext context = DatabaseService.OpenSession())
            {
                IQueryable<TDataTypeCache> cache = context.Realm.All<TDataTypeCache>();
                return Mapper.Map<List<TDataType>>(cache);
            }
        }

        /// <summary>
        /// An empty array still opens and commits a transaction and raises the change event.
        /// </summary>
        public void Write(params TDataType[] elements)
        {
            Log.LogDebug("Storing '{0}' element(s) in '{1}'.", elements.Length, typeof(TDataTypeCache).Name);

            // The session is disposed only after the transaction block, so the realm outlives its
            // commit. If WriteInternal throws, the transaction rolls back, the context is disposed
            // and no event fires.
            using (IRealmIODatabaseSessionContext context = DatabaseService.OpenSession())
            using (Transaction transaction = context.Realm.BeginWrite())
            {
                WriteInternal(context.Realm, elements);

                transaction.Commit();
            }

            OnDataChanged();
        }

        public void Delete(params TDataType[] elements)
        {
            Log.LogDebug("Deleting '{0}' element(s) in '{1}'.", elements.Length, typeof(TDataTypeCache).Name);

            using (IRealmIODatabaseSessionContext context = DatabaseService.OpenSession())
            using (Transaction transaction = context.Realm.BeginWrite())
            {
                DeleteInternal(context.Realm, elements);

                transaction.Commit();
            }

            // The event is raised only once the transaction has committed and the session is
            // closed.
            OnDataChanged();
        }

        /// <summary>
        /// Counts all stored objects, including any that the soft-delete path flagged as deleted.
        /// </summary>
        public virtual int Count()
        {
            Log.LogDebug("Counting element(s) in '{0}'.", typeof(TDataTypeCache).Name);

            using (IRealmIODatabaseSessionContext context = DatabaseService.OpenSession())
            {
                return context.Realm.All<TDataTypeCache>().Count();
            }
        }

        public int Count(IFilter<TDataType> filter)
        {
            Log.LogDebug("Counting filtered elements from '{0}'.", typeof(TDataTypeCache).Name);

            if (!(filter is FilterBase<TDataType, TDataTypeCache> realmFilter))
            {
                throw new InvalidOperationException("Wrong filter object used.");
            }

            using (IRealmIODatabaseSessionContext context = DatabaseService.OpenSession())
            {
                // The filter and the count both run on the Realm query, without mapping any
                // objects.
                return realmFilter.ConstructFilter(context.Realm.All<TDataTypeCache>()).Count();
            }
        }

        /// <summary>
        /// The default upsert maps each element on its own; nested references and child lists are
        /// not upserted here.
        /// </summary>
        protected virtual void WriteInternal(Realm realm, params TDataType[] elements)
        {
            foreach (TDataType element in elements)
            {
                RepositoryHelper.CreateOrUpdate<TDataType, TDataTypeCache>(Mapper, realm, element);
            }
        }

        /// <summary>
        /// The default delete removes or flags each element alone, without cascading to children.
        /// </summary>
        protected virtual void DeleteInternal(Realm realm, params TDataType[] elements)
        {
            foreach (TDataType element in elements)
            {
                RepositoryHelper.Delete<TDataType, TDataTypeCache>(realm, element);
            }
        }
    }
}
