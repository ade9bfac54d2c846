/*
 * Registers the program's shared AutoMapper conversions on a profile: date and time values
 * normalised to UTC or a zero offset, whole seconds to and from TimeSpan, text to Guid, and data
 * model entities to and from their Guid keys or strings. The entity conversions go to generic
 * converters in TypeConverters, and the Guid-to-entity ones fetch the entity through an
 * IRepository of that type. Together with the "Id" postfix rules, these maps let AutoMapper fill
 * an entity property from a matching key property and the reverse.
 */
using System;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using System.Linq.Expressions;
using Selnotor.DataCache;
using Selnotor.BusinessLayer.Mappings.TypeConverters;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;

namespace Selnotor.BusinessLayer.Mappings
{
    public sealed class GenericTypeMap : IMapCreator
	{
        /// <summary>
        /// Each call adds every map below to the given profile; calling it twice on one profile
        /// would register the same type pairs again.
        /// </summary>
        public void CreateMap(IProfileExpression mapper)
        {
            // With "Id" stripped from source names, a source member such as CompanyId matches a
            // destination Company and goes through the Guid-to-entity maps below; the destination
            // rule does the same for entity-to-key members.
            mapper.RecognizePostfixes("Id");
            mapper.RecognizeDestinationPostfixes("Id");
            
            // Keeps the instant but drops the offset: 10:00 +02:00 becomes 08:00 with Kind Utc.
            mapper.CreateMap<DateTimeOffset, DateTime>()
                .ConvertUsing(offset=>offset.UtcDateTime);
            // The reverse map reads the DateTime's clock value as UTC whatever its Kind, so it
            // does not undo a local-time conversion.
            mapper.CreateMap<DateTime, DateTimeOffset>()
                .ConvertUsing<DateTimeToDateTimeOffsetTypeConverter>();
            // A null source stays null, and a value is converted as in the map above.
            mapper.CreateMap<DateTimeOffset?, DateTime?>()
                .ConvertUsing(offset =>  offset == null ? null : (DateTime?) offset.Value.UtcDateTime);
            mapper.CreateMap<DateTime?, DateTimeOffset?>()
                .ConvertUsing<NullableDateTimeToDateTimeOffsetTypeConverter>();


            // The integer counts whole seconds: 90 becomes 00:01:30.
            mapper.CreateMap<int, TimeSpan>()
                .ConvertUsing(i => TimeSpan.FromSeconds(i));
            // The cast truncates fractional seconds toward zero, so 1.9 seconds becomes 1 and 90.5
            // seconds becomes 90.
            mapper.CreateMap<TimeSpan, int>()
                .ConvertUsing(span => (int)span.TotalSeconds);
            
            // The Guid constructor throws on null or badly formatted text instead of returning
            // Guid.Empty.
            mapper.CreateMap<string, Guid>()
                .ConvertUsing(obj=>new Guid(obj));


            // These converters are passed as types, so AutoMapper builds them itself, while the
            // Guid-to-entity maps further down pass one instance that is reused for every
            // conversion.
            mapper.CreateMap<Company, Guid>()
                .ConvertUsing<RepositoryTypeToGuidConverterBase<Company>>();

            mapper.CreateMap<ClockInOut, Guid>()
                .ConvertUsing<RepositoryTypeToGuidConverterBase<ClockInOut>>();

            mapper.CreateMap<Amendment, Guid>()
                .ConvertUsing<RepositoryTypeToGuidConverterBase<Amendment>>();

            mapper.CreateMap<AmendmentMessage, Guid>()
                .ConvertUsing<RepositoryTypeToGuidConverterBase<AmendmentMessage>>();

            mapper.CreateMap<Costcenter, Guid>()
                .ConvertUsing<RepositoryTypeToGuidConverterBase<Costcenter>>();

            // Costcenter and SubCostcenter are the only entities with maps to and from Guid?, so
            // an optional key of another entity type has no map here.
            mapper.CreateMap<Costcenter, Guid?>()
                .ConvertUsing<RepositoryTypeToNullableGuidConverterBase<Costcenter>>();

            mapper.CreateMap<Job, Guid>()
                .ConvertUsing<RepositoryTypeToGuidConverterBase<Job>>();

            mapper.CreateMap<SubCostcenter, Guid>()
                .ConvertUsing<RepositoryTypeToGuidConverterBase<SubCostcenter>>();

            mapper.CreateMap<SubCostcenter, Guid?>()
                .ConvertUsing<RepositoryTypeToNullableGuidConverterBase<SubCostcenter>>();

            mapper.CreateMap<TimeEntry, Guid>()
                .ConvertUsing<RepositoryTypeToGuidConverterBase<TimeEntry>>();

            mapper.CreateMap<TimeEntryType, Guid>()
                .ConvertUsing<RepositoryTypeToGuidConverterBase<TimeEntryType>>();

            mapper.CreateMap<WorkingTimeModel, Guid>()
                .ConvertUsing<RepositoryTypeToGuidConverterBase<WorkingTimeModel>>();

            mapper.CreateMap<WorkingTime, Guid>()
                .ConvertUsing<RepositoryTypeToGuidConverterBase<WorkingTime>>();

            mapper.CreateMap<FileInformation, Guid>()
                .ConvertUsing<RepositoryTypeToGuidConverterBase<FileInformation>>();

            mapper.CreateMap<HolidayCalendar, Guid>()
                .ConvertUsing<RepositoryTypeToGuidConverterBase<HolidayCalendar>>();

            mapper.CreateMap<Holiday, Guid>()
                .ConvertUsing<RepositoryTypeToGuidConverterBase<Holiday>>();


            // ClockInOut, Amendment and AmendmentMessage have entity-to-Guid maps but no map back,
            // so a key of those types cannot be turned into its entity through this profile.
            mapper.CreateMap<Guid, Company>()
                .ConvertUsing(new GuidToRepositoryTypeConverterBase<Company>());

            mapper.CreateMap<Guid, Costcenter>()
                .ConvertUsing(new GuidToRepositoryTypeConverterBase<Costcenter>());

            mapper.CreateMap<Guid?, Costcenter>()
                .ConvertUsing(new NullableGuidToRepositoryTypeConverterBase<Costcenter>());

            mapper.CreateMap<Guid, Job>()
                .ConvertUsing(new GuidToRepositoryTypeConverterBase<Job>());

            mapper.CreateMap<Guid, SubCostcenter>()
                .ConvertUsing(new GuidToRepositoryTypeConverterBase<SubCostcenter>());

            mapper.CreateMap<Guid?, SubCostcenter>()
                .ConvertUsing(new NullableGuidToRepositoryTypeConverterBase<SubCostcenter>());

            mapper.CreateMap<Guid, TimeEntry>()
                .ConvertUsing(new GuidToRepositoryTypeConverterBase<TimeEntry>());

            mapper.CreateMap<Guid, TimeEntryType>()
                .ConvertUsing(new GuidToRepositoryTypeConverterBase<TimeEntryType>());
            
            mapper.CreateMap<Guid, WorkingTimeModel>()
                .ConvertUsing(new GuidToRepositoryTypeConverterBase<WorkingTimeModel>());

            mapper.CreateMap<Guid, WorkingTime>()
                .ConvertUsing(new GuidToRepositoryTypeConverterBase<WorkingTime>());

            mapper.CreateMap<Guid, HolidayCalendar>()
                .ConvertUsing(new GuidToRepositoryTypeConverterBase<HolidayCalendar>());

            mapper.CreateMap<Guid, Holiday>()
                .ConvertUsing(new GuidToRepositoryTypeConverterBase<Holiday>());

            mapper.CreateMap<Guid, FileInformation>()
                .ConvertUsing(new GuidToRepositoryTypeConverterBase<FileInformation>());
            

            // The entities that get string maps are exactly those that have entity-to-Guid maps
            // above.
            mapper.CreateMap<Company, string>()
                .ConvertUsing<RepositoryTypeToStringConverterBase<Company>>();
            
            mapper.CreateMap<ClockInOut, string>()
                .ConvertUsing<RepositoryTypeToStringConverterBase<ClockInOut>>();
            
            mapper.CreateMap<Amendment, string>()
                .ConvertUsing<RepositoryTypeToStringConverterBase<Amendment>>();
            
            mapper.CreateMap<AmendmentMessage, string>()
                .ConvertUsing<RepositoryTypeToStringConverterBase<AmendmentMessage>>();
            
            mapper.CreateMap<Costcenter, string>()
                .ConvertUsing<RepositoryTypeToStringConverterBase<Costcenter>>();
            
            mapper.CreateMap<Job, string>()
                .ConvertUsing<RepositoryTypeToStringConverterBase<Job>>();

            mapper.CreateMap<SubCostcenter, string>()
                .ConvertUsing<RepositoryTypeToStringConverterBase<SubCostcenter>>();
            
            mapper.CreateMap<TimeEntry, string>()
                .ConvertUsing<RepositoryTypeToStringConverterBase<TimeEntry>>();
            
            mapper.CreateMap<TimeEntryType, string>()
                .ConvertUsing<RepositoryTypeToStringConverterBase<TimeEntryType>>();
            
            mapper.CreateMap<WorkingTimeModel, string>()
                .ConvertUsing<RepositoryTypeToStringConverterBase<WorkingTimeModel>>();
            
            mapper.CreateMap<WorkingTime, string>()
                .ConvertUsing<RepositoryTypeToStringConverterBase<WorkingTime>>();
            
            mapper.CreateMap<HolidayCalendar, string>()
                .ConvertUsing<RepositoryTypeToStringConverterBase<HolidayCalendar>>();
            
            mapper.CreateMap<Holiday, string>()
                .ConvertUsing<RepositoryTypeToStringConverterBase<Holiday>>();
            
            mapper.CreateMap<FileInformation, string>()
                .ConvertUsing<RepositoryTypeToStringConverterBase<FileInformation>>();


            // A null UserInfo maps to a null string instead of failing on the Username access.
            mapper.CreateMap<UserInfo, string>()
                .ConvertUsing(e => e == null ? null : e.Username);
        }
    }
}
