/*
 * Sets up AutoMapper maps in both directions between the file metadata model and its API message.
 * The local bookkeeping fields never travel to the API, and when data comes back from the API,
 * this map fills them in.
 */
using AutoMapper;
using Selnotor.DataModels;
using Models = Selnotor.DataModels.Models;
using Wrapper = Selnotor.Shared.Contracts.API.Messages;

namespace Selnotor.WebBackend.Mappings
{
    internal sealed class FileInformationMap : IMapCreator
    {
        public void CreateMap(IProfileExpression mapper)
        {
            // MemberList.Source makes configuration validation check that every model member gets
            // mapped. The three local bookkeeping members are taken out of that check.
            mapper.CreateMap<Models.FileInformation, Wrapper.FileInformation>(MemberList.Source)
                .ForSourceMember(information =>
                    information.Deleted, opt => opt.DoNotValidate())
                .ForSourceMember(information =>
                    information.LastModified, opt => opt.DoNotValidate())
                .ForSourceMember(information =>
                    information.LastSynchronized, opt => opt.DoNotValidate());

            // MemberList.Destination checks that every model member is filled. Deleted is forced
            // to false, LastModified is set five years before the current UTC time, and
            // LastSynchronized is set to that time, so LastSynchronized is always later than
            // LastModified.
            mapper.CreateMap<Wrapper.FileInformation, Models.FileInformation>(MemberList.Destination)
                .ForMember(information => information.Deleted,
                    opt => opt.MapFrom(src => false))
                .ForMember(cache => cache.LastModified, opt => opt
                    .MapFrom(src => System.DateTime.UtcNow.AddYears(-5)))
                .ForMember(cache => cache.LastSynchronized, opt => opt
                    .MapFrom(src => System.DateTime.UtcNow));
        }
    }
}
