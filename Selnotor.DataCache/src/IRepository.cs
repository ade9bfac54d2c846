/*
 * Repository contracts for classes implementing IGuidModel: reads by id, by filter or all, writes,
 * deletes and counts, with IRepository adding listing of added or updated items and purging.
 */
using System;
using System.Collections.Generic;
using Selnotor.DataModels;

namespace Selnotor.DataCache
{
    public interface IUnsyncedRepository<T> : IDataChanged
        where T : class, IGuidModel
    {
        T Get(Guid id);
        List<T> Get(IFilter<T> filter);
        List<T> GetAll();

        /// <summary>
        /// Because the parameter is params, one call can pass several elements or none.
        /// </summary>
        void Write(params T[] elements);

        void Delete(params T[] elements);

        int Count();

        int Count(IFilter<T> filter);
    }

    public interface IRepository<T> : IUnsyncedRepository<T>
        where T : class, IGuidModel
    {
        List<T> GetAllAddedOrUpdated();

        void PurgeDeleted(params T[] elements);
    }
}
