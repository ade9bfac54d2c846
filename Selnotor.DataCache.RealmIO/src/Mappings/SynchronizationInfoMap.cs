/*
 * Two-way AutoMapper mapping between synchronization info and its Realm cache model. Mapping into
 * the cache validates source members and never writes the cache Id.
 */
using AutoMapper;
using Selnotor.DataCache.RealmIO.Models;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Mappings
{
    sealed internal class SynchronizationInfoMap : IMapCreator
    {
        public void CreateMap(IProfileExpression mapper)
        {
            mapper.CreateMap<SynchronizationInfo, SynchronizationInfoCache>(MemberList.Source)
                .ForMember(cache => cache.Id, opt => opt.Ignore());

            mapper.CreateMap<SynchronizationInfoCache, SynchronizationInfo>(MemberList.Destination);
        }
    }
}
