/*
 * Sets up plain two-way AutoMapper maps for user information, with no custom member rules.
 */
using AutoMapper;
using Selnotor.DataModels;
using Models = Selnotor.DataModels.Models;
using Wrapper = Selnotor.Shared.Contracts.API.Messages;

namespace Selnotor.WebBackend.Mappings
{
    internal sealed class UserInformationMap : IMapCreator
    {
        public void CreateMap(IProfileExpression mapper)
        {
            // Incoming mapping is validated against the message's members, and outgoing mapping
            // against the message's members it fills.
            mapper.CreateMap<Wrapper.UserInformation, Models.UserInformation>(MemberList.Source);
            mapper.CreateMap<Models.UserInformation, Wrapper.UserInformation>(MemberList.Destination);
        }
    }
}
