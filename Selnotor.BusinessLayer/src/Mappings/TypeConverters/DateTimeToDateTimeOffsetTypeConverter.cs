/*
 * Turns a DateTime into a DateTimeOffset with zero offset, reading its clock time as UTC.
 */
using System;
using AutoMapper;

namespace Selnotor.BusinessLayer.Mappings.TypeConverters
{
    public sealed class DateTimeToDateTimeOffsetTypeConverter : ITypeConverter<DateTime, DateTimeOffset>
    {
        public DateTimeOffset Convert(DateTime source, DateTimeOffset destination, ResolutionContext context)
        {
            // Without this, a Local value would make the zero-offset constructor throw unless the
            // machine's offset is zero.
            source = DateTime.SpecifyKind(source, DateTimeKind.Unspecified);
            return new DateTimeOffset(source, TimeSpan.Zero);
        }
    }
}
