/*
 * An AutoMapper converter that writes a model's Id in its default Guid string form, or the string
 * form of Guid.Empty when the source is null.
 */
using System;
using AutoMapper;
using Selnotor.DataModels.Models;

namespace Selnotor.BusinessLayer.Mappings.TypeConverters
{
    public sealed class RepositoryTypeToStringConverterBase<TSource>
        : ITypeConverter<TSource, string> where TSource : ModelBase
    {
        public string Convert(TSource source, string destination, ResolutionContext context)
        {
            return source?.Id.ToString() ?? Guid.Empty.ToString();
        }
    }
}
