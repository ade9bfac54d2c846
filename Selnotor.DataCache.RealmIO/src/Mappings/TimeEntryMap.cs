/*
 * Two-way AutoMapper mapping between time entries and their Realm cache model. Going into the
 * cache, Id and the related job, cost center, sub cost center, type and images are ignored. Going
 * back, every time entry member must have a cache counterpart.
 */
using AutoMapper;
using Selnotor.DataCache.RealmIO.Models;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Mappings
{
    sealed internal class TimeEntryMap : IMapCreator
    {
        public void CreateMap(IProfileExpression mapper)
        {
            mapper.CreateMap<TimeEntry, TimeEntryCache>(MemberList.Source)
                .ForMember(cache => cache.Id, opt => opt.Ignore())
                .ForMember(cache => cache.Job, opt => opt.Ignore())
                .ForMember(cache => cache.Costcenter, opt => opt.Ignore())
                .ForMember(cache => cache.SubCostcenter, opt => opt.Ignore())
                .ForMember(cache => cache.Type, opt => opt.Ignore())
                .ForMember(cache => cache.Images, opt => opt.Ignore());

            mapper.CreateMap<TimeEntryCache, TimeEntry>(MemberList.Destination);
        }
    }
}
