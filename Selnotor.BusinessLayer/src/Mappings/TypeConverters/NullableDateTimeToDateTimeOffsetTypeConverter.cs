/*
 * The nullable form of the DateTime conversion: null stays null, and a value is read as UTC with
 * zero offset.
 */
using System;
using AutoMapper;

namespace Selnotor.BusinessLayer.Mappings.TypeConverters
{
    public sealed class NullableDateTimeToDateTimeOffsetTypeConverter : ITypeConverter<DateTime?, DateTimeOffset?>
    {
        public DateTimeOffset? Convert(DateTime? source, DateTimeOffset? destination, ResolutionContext context)
        {
            if (source == null) return null;
            // The Kind is cleared so that a Local value does not make the zero-offset constructor
            // throw.
            source = DateTime.SpecifyKind(source.Value, DateTimeKind.Unspecified);
            return new DateTimeOffset(source.Value, TimeSpan.Zero);
        }
    }
}
