/*
 * Registers AutoMapper maps between the web messages and the local models for amendments and
 * amendment messages, in both directions. The inbound maps stamp LastSynchronized with the mapping
 * time and LastModified with a time five years earlier, while the outbound maps only copy members.
 */
using System;
using AutoMapper;
using Amendment = Selnotor.Shared.Contracts.API.Messages.Amendment;
using Selnotor.DataModels;

namespace Selnotor.WebBackend.Mappings
{
    internal sealed class AmendmentMap: IMapCreator
    {
        public void CreateMap(IProfileExpression mapper)
        {
            // MemberList.Source makes configuration validation require every source member to be
            // mapped. The ForMember calls fill the cache timestamps, which have no source member.
            mapper.CreateMap<Shared.Contracts.API.Messages.AmendmentMessage, DataModels.Models.AmendmentMessage>(MemberList.Source)
                .ForMember(cache => cache.LastModified, opt => opt.MapFrom(src => DateTime.UtcNow.AddYears(-5)))
                .ForMember(cache => cache.LastSynchronized, opt => opt.MapFrom(src => DateTime.UtcNow));

            mapper.CreateMap<Amendment, DataModels.Models.Amendment>(MemberList.Source)
                .ForMember(cache => cache.LastModified, opt => opt.MapFrom(src => DateTime.UtcNow.AddYears(-5)))
                .ForMember(cache => cache.LastSynchronized, opt => opt.MapFrom(src => DateTime.UtcNow));

            mapper.CreateMap<DataModels.Models.AmendmentMessage, Shared.Contracts.API.Messages.AmendmentMessage>(MemberList.Destination);
            mapper.CreateMap<DataModels.Models.Amendment, Shared.Contracts.API.Messages.Amendment>(MemberList.Destination);
        }
    }
}
