/*
 * Registers a two-way device map whose configuration validation checks the web message's members
 * in both directions, once as source and once as destination.
 */
using AutoMapper;
using Selnotor.DataModels;
using Device = Selnotor.Shared.Contracts.API.Messages.Device;

namespace Selnotor.WebBackend.Mappings
{
    internal sealed class DeviceMap : IMapCreator
    {
        public void CreateMap(IProfileExpression mapper)
        {
            mapper.CreateMap<Device, Selnotor.DataModels.Device>(MemberList.Source);
            mapper.CreateMap<Selnotor.DataModels.Device, Device>(MemberList.Destination);
        }
    }
}
