/*
 * Two AutoMapper converters that reduce a model to its Id, one for Guid destinations and one for
 * nullable Guid destinations.
 */
using System;
using AutoMapper;
using Selnotor.DataModels.Models;

namespace Selnotor.BusinessLayer.Mappings.TypeConverters
{
    public sealed class RepositoryTypeToGuidConverterBase<TSource>
        : ITypeConverter<TSource, Guid> where TSource : ModelBase
    {
        public Guid Convert(TSource source, Guid destination, ResolutionContext context)
        {
            return source?.Id ?? Guid.Empty;
        }
    }

    public sealed class RepositoryTypeToNullableGuidConverterBase<TSource>
        : ITypeConverter<TSource, Guid?> where TSource : ModelBase
    {
        public Guid? Convert(TSource source, Guid? destination, ResolutionContext context)
        {
            // A null source yields Guid.Empty rather than null, so the nullable destination never
            // receives null from this converter.
            return source?.Id ?? Guid.Empty;
        }
    }
}
