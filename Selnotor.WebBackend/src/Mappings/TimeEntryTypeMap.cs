/*
 * Sets up a one-way map from the time entry type message to its model. LastModified is set five
 * years before the current UTC time and LastSynchronized is set to that time.
 */
using System;
using AutoMapper;
using Selnotor.DataModels;
using Models = Selnotor.DataModels.Models;
using Wrapper = Selnotor.Shared.Contracts.API.Messages;

namespace Selnotor.WebBackend.Mappings
{
    internal sealed class TimeEntryTypeMap : IMapCreator
    {
        public void CreateMap(IProfileExpression mapper)
        {
            // Source validation requires every message member to map onto the model.
            mapper.CreateMap<Wrapper.TimeEntryType, Models.TimeEntryType>(MemberList.Source)
                .ForMember(cache => cache.LastModified, opt => opt
                    .MapFrom(src => DateTime.UtcNow.AddYears(-5)))
                .ForMember(cache => cache.LastSynchronized, opt => opt
                    .MapFrom(src => DateTime.UtcNow));
        }
    }
}
