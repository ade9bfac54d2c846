/*
 * Two-way AutoMapper mapping between user info and its Realm cache model. Nothing is ignored,
 * including any key member.
 */
using AutoMapper;
using Selnotor.DataCache.RealmIO.Models;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Mappings
{
    sealed internal class UserInfoMap : IMapCreator
    {
        public void CreateMap(IProfileExpression mapper)
        {
            mapper.CreateMap<UserInfo, UserInfoCache>(MemberList.Source);

            mapper.CreateMap<UserInfoCache, UserInfo>(MemberList.Destination);
        }
    }
}
