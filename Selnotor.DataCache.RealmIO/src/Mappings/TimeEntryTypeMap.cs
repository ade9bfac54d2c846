/*
 * Two-way AutoMapper mapping between time entry types and their Realm cache model. Mapping into
 * the cache validates source members and never writes the cache Id.
 */
using AutoMapper;
using Selnotor.DataCache.RealmIO.Models;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Mappings
{
    sealed internal class TimeEntryTypeMap : IMapCreator
    {
        public void CreateMap(IProfileExpression mapper)
        {
            mapper.CreateMap<TimeEntryType, TimeEntryTypeCache>(MemberList.Source)
                .ForMember(cache => cache.Id, opt => opt.Ignore());

            mapper.CreateMap<TimeEntryTypeCache, TimeEntryType>(MemberList.Destination);
        }
    }
}
