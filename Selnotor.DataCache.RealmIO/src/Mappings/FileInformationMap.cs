/*
 * Two-way AutoMapper mapping between file information and its Realm cache model. The
 * domain-to-cache map checks that every source member is mapped and leaves the cache Id unset.
 */
using AutoMapper;
using Selnotor.DataCache.RealmIO.Models;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Mappings
{
    sealed internal class FileInformationMap : IMapCreator
    {
        public void CreateMap(IProfileExpression mapper)
        {
            mapper.CreateMap<FileInformation, FileInformationCache>(MemberList.Source)
                .ForMember(cache => cache.Id, opt => opt.Ignore());

            mapper.CreateMap<FileInformationCache, FileInformation>(MemberList.Destination);
        }
    }
}
