/*
 * Registers two-way AutoMapper maps between jobs and their nested working-time and holiday models
 * and the matching Realm cache models. Going into the cache, each map ignores Id and the related
 * or child cache members, so only plain values are copied. Going back, the cache-to-domain maps
 * validate destination members and rely on the maps registered here to convert nested caches.
 */
using AutoMapper;
using Selnotor.DataCache.RealmIO.Models;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Mappings
{
    sealed internal class JobMap : IMapCreator
    {
        public void CreateMap(IProfileExpression mapper)
        {
            // Unlike the other domain-to-cache maps, this one validates destination members, so
            // every new JobCache member needs a matching Job member or an Ignore.
            mapper.CreateMap<Job, JobCache>(MemberList.Destination)
                .ForMember(cache => cache.Id, opt => opt.Ignore())
                .ForMember(cache => cache.Company, opt => opt.Ignore())
                .ForMember(cache => cache.HolidayCalendar, opt => opt.Ignore())
                .ForMember(cache => cache.WorkingTimeModel, opt => opt.Ignore())
                .ForMember(cache => cache.ObjectSchema, opt => opt.Ignore());
            mapper.CreateMap<WorkingTimeModel, WorkingTimeModelCache>(MemberList.Source)
                .ForMember(cache => cache.Id, opt => opt.Ignore())
                .ForMember(cache => cache.WorkingTimes, opt => opt.Ignore());
            mapper.CreateMap<WorkingTime, WorkingTimeCache>(MemberList.Source)
                .ForMember(cache => cache.Id, opt => opt.Ignore())
                .ForMember(cache => cache.ClockInOuts, opt => opt.Ignore());
            mapper.CreateMap<ClockInOut, ClockInOutCache>(MemberList.Source)
                .ForMember(cache => cache.Id, opt => opt.Ignore());
            mapper.CreateMap<HolidayCalendar, HolidayCalendarCache>(MemberList.Source)
                .ForMember(cache => cache.Id, opt => opt.Ignore())
                .ForMember(cache => cache.Holidays, opt => opt.Ignore());
            mapper.CreateMap<Holiday, HolidayCache>(MemberList.Source)
                .ForMember(cache => cache.Id, opt => opt.Ignore());

            // Ignoring VirtualEndDate exempts it from destination validation and leaves it
            // untouched on the mapped job.
            mapper.CreateMap<JobCache, Job>(MemberList.Destination)
                .ForMember(cache => cache.VirtualEndDate, opt => opt.Ignore());
            mapper.CreateMap<WorkingTimeModelCache, WorkingTimeModel>(MemberList.Destination);
            mapper.CreateMap<WorkingTimeCache, WorkingTime>(MemberList.Destination);
            mapper.CreateMap<ClockInOutCache, ClockInOut>(MemberList.Destination);
            mapper.CreateMap<HolidayCalendarCache, HolidayCalendar>(MemberList.Destination);
            mapper.CreateMap<HolidayCache, Holiday>(MemberList.Destination);
        }
    }
}
