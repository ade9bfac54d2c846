/*
 * The string-to-model converter for the cached base. It parses the string as a Guid and fetches
 * that entity from the repository, so Guid.Parse throws on malformed input.
 */
using System;
using AutoMapper;
using Selnotor.DataCache;
using Selnotor.DataModels.Models;

namespace Selnotor.BusinessLayer.Mappings.TypeConverters
{
    public sealed class StringToRepositoryTypeConverterBase<TDestination>
        : RepositoryTypeConverter<string, TDestination>
        where TDestination : ModelBase
    {
        protected override TDestination ConvertInternal(string source, TDestination destination,
            IRepository<TDestination> repository, ResolutionContext context)
        {
            return repository.Get(Guid.Parse(source));
        }
    }
}
