/*
 * Gives every filter one abstract step that narrows a query over the cache type paired with its
 * domain model type.
 */
using System.Linq;
using Selnotor.DataCache.RealmIO.Models;
using Selnotor.DataModels;

namespace Selnotor.DataCache.RealmIO.Repositories.Filters
{
    internal abstract class FilterBase<TDataType, TDataTypeCache> : IFilter<TDataType>
        where TDataType : class, IGuidModel
        where TDataTypeCache : class
    {
        public abstract IQueryable<TDataTypeCache> ConstructFilter(IQueryable<TDataTypeCache> data);
    }
}
