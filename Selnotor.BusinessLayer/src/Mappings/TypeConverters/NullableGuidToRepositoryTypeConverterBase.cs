/*
 * Maps an optional Guid key to its entity through the repository supplied by
 * RepositoryTypeConverter.
 */
using System;
using AutoMapper;
using Selnotor.DataModels.Models;

namespace Selnotor.BusinessLayer.Mappings.TypeConverters
{
    public sealed class NullableGuidToRepositoryTypeConverterBase<TDestination> : RepositoryTypeConverter<Guid?, TDestination>
        where TDestination : ModelBase
    {
        protected override TDestination ConvertInternal(Guid? source, TDestination destination,
            DataCache.IRepository<TDestination> repository, ResolutionContext context)
        {
            // A null key skips the repository call and gives null, since default(TDestination) is
            // null for a ModelBase type, so a missing optional reference yields no entity.
            if (source != null)
                return repository.Get(source.Value);
            else
                return default(TDestination);
        }
    }
}
