/*
 * Maps time entries both ways between the API message and the local model. On the way in, it
 * stamps LastModified five years before the current UTC time and LastSynchronized at that time.
 */
using System;
using AutoMapper;
using Selnotor.DataModels;
using Models = Selnotor.DataModels.Models;
using Wrapper = Selnotor.Shared.Contracts.API.Messages;

namespace Selnotor.WebBackend.Mappings
{
    internal sealed class TimeEntryMap : IMapCreator
    {
        public void CreateMap(IProfileExpression mapper)
        {
            mapper.CreateMap<Wrapper.TimeEntry, Models.TimeEntry>(MemberList.Source)
                .ForMember(cache => cache.LastModified, opt => opt
                    .MapFrom(src => DateTime.UtcNow.AddYears(-5)))
                .ForMember(cache => cache.LastSynchronized, opt => opt
                    .MapFrom(src => DateTime.UtcNow));

            // This reverse map adds no custom rules. Destination validation requires every message
            // member to come from the model.
            mapper.CreateMap<Models.TimeEntry, Wrapper.TimeEntry>(MemberList.Destination);
        }
    }
}
