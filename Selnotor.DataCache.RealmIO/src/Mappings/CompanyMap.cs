/*
 * Registers AutoMapper maps in both directions between the company models (company, cost centers,
 * sub cost centers, settings) and their Realm cache models. The domain-to-cache maps validate
 * against source members and ignore Id and the child collections, so mapping never writes those
 * cache members. The cache-to-domain maps validate against destination members, so every domain
 * property must be matched by a cache member.
 */
using AutoMapper;
using Selnotor.DataCache.RealmIO.Models;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Mappings
{
    sealed internal class CompanyMap : IMapCreator
    {
        public void CreateMap(IProfileExpression mapper)
        {
            mapper.CreateMap<Company, CompanyCache>(MemberList.Source)
                .ForMember(cache => cache.Id, opt => opt.Ignore())
                .ForMember(cache => cache.Costcenters, opt => opt.Ignore());
            mapper.CreateMap<Costcenter, CostcenterCache>(MemberList.Source)
                .ForMember(cache => cache.Id, opt => opt.Ignore())
                .ForMember(cache => cache.SubCostcenters, opt => opt.Ignore());
            mapper.CreateMap<SubCostcenter, SubCostcenterCache>(MemberList.Source)
                .ForMember(cache => cache.Id, opt => opt.Ignore());
            mapper.CreateMap<CompanySettings, CompanySettingsCache>(MemberList.Source);

            // Reverse maps have no ignores, so nested caches such as cost centers are mapped by
            // their own maps below.
            mapper.CreateMap<CompanyCache, Company>(MemberList.Destination);
            mapper.CreateMap<CostcenterCache, Costcenter>(MemberList.Destination);
            mapper.CreateMap<SubCostcenterCache, SubCostcenter>(MemberList.Destination);
            mapper.CreateMap<CompanySettingsCache, CompanySettings>(MemberList.Destination);
        }
    }
}
