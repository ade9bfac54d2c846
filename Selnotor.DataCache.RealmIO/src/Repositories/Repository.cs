/*
 * Extends the unsynced repository with synchronization queries. It finds cached rows that were
 * never synchronized or were modified since their last synchronization, removes rows outright by
 * id, and counts rows while optionally skipping soft-deleted ones. Each method opens its own
 * session, and disposing that session closes and compacts the Realm. Results are therefore
 * materialized and mapped to domain objects before the session ends. PurgeDeleted raises the
 * data-changed notification only after its transaction has committed and the session is closed.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Realms;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Selnotor.DataCache.RealmIO.Models;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;

namespace Selnotor.DataCache.RealmIO.Repositories
{
    /// <summary>
    /// Repository that is able get modified/deleted/... objects from the database.
    /// </summary>
    internal class Repository<TDataType, TDataTypeCache> : UnsyncedRepository<TDataType, TDataTypeCache>, IRepository<TDataType>
        where TDataType : class, IGuidModel
        where TDataTypeCache : RealmObject, ICacheModel, new()
    {
        public Repository(IRealmIODatabaseService databaseService, ILoggerFactory logProvider, IMapper mapper)
            : base(databaseService, logProvider, mapper)
        {
            // Log is assigned here so that entries carry this closed generic type as their
            // category.
            this.Log = logProvider.CreateLogger<Repository<TDataType, TDataTypeCache>>();
        }

        public List<TDataType> GetAllAddedOrUpdated()
        {
            Log.LogDebug("Retrieving all modified elements from '{0}'.", typeof(TDataTypeCache).Name);
            using (var session = this.DatabaseService.OpenSession())
            {
                // In Realm's query language nil means null, so rows never synchronized count as
                // added. For example, LastModified 10:05 with LastSynchronized 10:00 is included,
                // while 09:55 is not. ToList copies the rows out while the Realm is still open.
                var collection = session.Realm.All<TDataTypeCache>().Filter("LastSynchronized == nil || LastModified > LastSynchronized").ToList();
                return this.Mapper.Map<List<TDataType>>(collection);
            }
        }

        public void PurgeDeleted(params TDataType[] elements)
        {
            Log.LogDebug("Purging '{0}' deleted element(s) in '{1}'.", elements.Length, typeof(TDataTypeCache).Name);
            using (var session = this.DatabaseService.OpenSession())
            {
                // For example, ids a and b give the filter "Id == 'a' OR Id == 'b'", and only rows
                // matching one of them are removed.
                var filter = string.Join(" OR ", elements.Select(i => $"Id == '{i.Id}'"));
                var items = session.Realm.All<TDataTypeCache>().Filter(filter).ToList();
                // All removals share one transaction. If an exception occurs before Commit,
                // disposing the transaction rolls it back and no row is removed.
                using (var transaction = session.Realm.BeginWrite())
                {
                    foreach (var element in items)
                    {
                        session.Realm.Remove(element);
                    }
                    transaction.Commit();
                }
            }

            this.OnDataChanged();
        }

        /// <summary>
        /// includeDeleted only matters for cache types that implement IDeletableCacheModel.
        /// </summary>
        public int Count(bool includeDeleted)
        {
            Log.LogDebug("Counting element(s) in '{0}'.", typeof(TDataTypeCache).Name);
            using (var session = this.DatabaseService.OpenSession())
            {
                var query = session.Realm.All<TDataTypeCache>();
                // Soft-deleted rows are left out unless includeDeleted asks for them; types without
                // the flag are counted whole.
                if (!includeDeleted && typeof(TDataTypeCache).GetTypeInfo().ImplementedInterfaces.Contains(typeof(IDeletableCacheModel)))
                {
                    // For example, with 5 rows of which 2 are flagged Deleted, this returns 3, and
                    // includeDeleted true returns 5.
                    return query.Where(cache => ((IDeletableCacheModel)cache).Deleted == false).Count();
                }
                else
                {
                    return query.Count();
                }
            }
        }
    }
}
