/*
 * Looks up the entity for a Guid key in the IRepository the RepositoryTypeConverter base supplies.
 */
using System;
using AutoMapper;
using Selnotor.DataCache;
using Selnotor.DataModels.Models;

namespace Selnotor.BusinessLayer.Mappings.TypeConverters
{
    public sealed class GuidToRepositoryTypeConverterBase<TDestination> : RepositoryTypeConverter<Guid, TDestination>
            where TDestination : ModelBase
    {
        protected override TDestination ConvertInternal(Guid source, TDestination destination, IRepository<TDestination> repository, ResolutionContext context)
        {
            // The result is whatever Get returns for the key; the converter itself does no check
            // for an unknown key.
            return repository.Get(source);
        }
    }
}
