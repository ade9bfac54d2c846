/*
 * Maps user info both ways between the API message and the local model. Incoming data gets
 * LastModified five years before the current UTC time and LastSynchronized at that time.
 */
using System;
using AutoMapper;
using Selnotor.DataModels;
using Models = Selnotor.DataModels.Models;
using Wrapper = Selnotor.Shared.Contracts.API.Messages;

namespace Selnotor.WebBackend.Mappings
{
    internal sealed class UserInfoMap : IMapCreator
    {
        public void CreateMap(IProfileExpression mapper)
        {
            mapper.CreateMap<Wrapper.UserInfo, Models.UserInfo>(MemberList.Source)
                .ForMember(cache => cache.LastModified, opt => opt
                    .MapFrom(src => DateTime.UtcNow.AddYears(-5)))
                .ForMember(cache => cache.LastSynchronized, opt => opt
                    .MapFrom(src => DateTime.UtcNow));

            // This outgoing map adds no custom rules. Destination validation checks that every
            // message member is filled.
            mapper.CreateMap<Models.UserInfo, Wrapper.UserInfo>(MemberList.Destination);
        }
    }
}
