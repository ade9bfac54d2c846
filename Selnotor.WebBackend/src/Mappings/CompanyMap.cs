/*
 * Registers AutoMapper maps from the web messages for companies, cost centers and sub cost centers
 * to their local models, plus a two-way map for company settings. The three inbound maps stamp
 * each result with LastSynchronized at the mapping time and LastModified five years before it, the
 * same pattern as the amendment maps.
 */
using System;
using AutoMapper;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;
using Company = Selnotor.Shared.Contracts.API.Messages.Company;
using Costcenter = Selnotor.Shared.Contracts.API.Messages.Costcenter;
using CompanySettings = Selnotor.DataModels.Models.CompanySettings;
using SubCostcenter = Selnotor.Shared.Contracts.API.Messages.Subcostcenter;

namespace Selnotor.WebBackend.Mappings
{
    internal sealed class CompanyMap: IMapCreator
    {
        public void CreateMap(IProfileExpression mapper)
        {
            mapper.CreateMap<Company, DataModels.Models.Company>(MemberList.Source)
                .ForMember(cache => cache.LastModified, opt => opt.MapFrom(src => DateTime.UtcNow.AddYears(-5)))
                .ForMember(cache => cache.LastSynchronized, opt => opt.MapFrom(src => DateTime.UtcNow));
            mapper.CreateMap<Costcenter, DataModels.Models.Costcenter>(MemberList.Source)
                .ForMember(cache => cache.LastModified, opt => opt.MapFrom(src => DateTime.UtcNow.AddYears(-5)))
                .ForMember(cache => cache.LastSynchronized, opt => opt.MapFrom(src => DateTime.UtcNow));
            mapper.CreateMap<SubCostcenter, DataModels.Models.SubCostcenter>(MemberList.Source)
                .ForMember(cache => cache.LastModified, opt => opt.MapFrom(src => DateTime.UtcNow.AddYears(-5)))
                .ForMember(cache => cache.LastSynchronized, opt => opt.MapFrom(src => DateTime.UtcNow));
            // The settings maps pass no MemberList, so AutoMapper's default destination-member
            // validation applies, and they set no timestamps.
            mapper.CreateMap<CompanySettings, Shared.Contracts.API.Messages.CompanySettings>();
            mapper.CreateMap<Shared.Contracts.API.Messages.CompanySettings, CompanySettings>();
        }
    }
}
