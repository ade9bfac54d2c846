/*
 * Sets up one-way AutoMapper maps from six API message types (job, working-time model, working
 * time, clock in/out, holiday calendar and holiday) to their local models. Every map uses the same
 * pattern. MemberList.Source validation requires each message member to land somewhere in the
 * model. LastModified and LastSynchronized are filled from the current UTC time each time a
 * mapping runs, not once when the map is set up. No reverse maps are defined here, so none of
 * these models can be mapped back to messages through this file.
 */
using System;
using AutoMapper;
using Selnotor.DataModels;
using Models = Selnotor.DataModels.Models;
using Wrapper = Selnotor.Shared.Contracts.API.Messages;

namespace Selnotor.WebBackend.Mappings
{
    internal sealed class JobMap : IMapCreator
    {
        public void CreateMap(IProfileExpression mapper)
        {
            // Example: mapping at UTC time T gives LastSynchronized T and LastModified T minus
            // five years.
            mapper.CreateMap<Wrapper.Job, Models.Job>(MemberList.Source)
                .ForMember(cache => cache.LastModified, opt => opt
                    .MapFrom(src => DateTime.UtcNow.AddYears(-5)))
                .ForMember(cache => cache.LastSynchronized, opt => opt
                    .MapFrom(src => DateTime.UtcNow));

            // This map has the same timestamp rule as the job map above.
            mapper.CreateMap<Wrapper.WorkingTimeModel, Models.WorkingTimeModel>(MemberList.Source)
                .ForMember(cache => cache.LastModified, opt => opt
                    .MapFrom(src => DateTime.UtcNow.AddYears(-5)))
                .ForMember(cache => cache.LastSynchronized, opt => opt
                    .MapFrom(src => DateTime.UtcNow));

            // This map has the same timestamp rule as the job map.
            mapper.CreateMap<Wrapper.WorkingTime, Models.WorkingTime>(MemberList.Source)
                .ForMember(cache => cache.LastModified, opt => opt
                    .MapFrom(src => DateTime.UtcNow.AddYears(-5)))
                .ForMember(cache => cache.LastSynchronized, opt => opt
                    .MapFrom(src => DateTime.UtcNow));

            // This map has the same timestamp rule as the job map.
            mapper.CreateMap<Wrapper.ClockInOut, Models.ClockInOut>(MemberList.Source)
                .ForMember(cache => cache.LastModified, opt => opt
                    .MapFrom(src => DateTime.UtcNow.AddYears(-5)))
                .ForMember(cache => cache.LastSynchronized, opt => opt
                    .MapFrom(src => DateTime.UtcNow));

            // This map has the same timestamp rule as the job map.
            mapper.CreateMap<Wrapper.HolidayCalendar, Models.HolidayCalendar>(MemberList.Source)
                .ForMember(cache => cache.LastModified, opt => opt
                    .MapFrom(src => DateTime.UtcNow.AddYears(-5)))
                .ForMember(cache => cache.LastSynchronized, opt => opt
                    .MapFrom(src => DateTime.UtcNow));

            // This map has the same timestamp rule as the job map.
            mapper.CreateMap<Wrapper.Holiday, Models.Holiday>(MemberList.Source)
                .ForMember(cache => cache.LastModified, opt => opt
                    .MapFrom(src => DateTime.UtcNow.AddYears(-5)))
                .ForMember(cache => cache.LastSynchronized, opt => opt
                    .MapFrom(src => DateTime.UtcNow));
        }
    }
}
