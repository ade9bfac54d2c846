/*
 * Registers and unregisters this device with the backend's "device" resource. The communication
 * service is resolved from the MvvmCross container on each call instead of being held as a field.
 */
using System.Threading.Tasks;
using AutoMapper;
using MvvmCross;
using RestSharp;
using Selnotor.DataModels;
using Selnotor.WebBackend.Utils;
using Device = Selnotor.Shared.Contracts.API.Messages.Device;

namespace Selnotor.WebBackend.Repositories
{
    internal sealed class DeviceWebRepository : IDeviceWebRepository
    {
        private readonly IMapper mapper;

        public DeviceWebRepository(IMapper mapper)
        {
            this.mapper = mapper;
        }

        public async Task RegisterDevice(Selnotor.DataModels.Device data)
        {
            var mappedDevice = mapper.Map<Device>(data);
            var request = RequestHelper.CreateRequest("device", Method.POST, mappedDevice);

            var communicationService = Mvx.IoCProvider.Resolve<ICommunicationService>();
            // The mapped device is sent as the POST body, and the call completes without reading
            // any response.
            await communicationService.Execute(request, true);
        }

        /// <inheritdoc />
        public async Task UnregisterDevice(string deviceId)
        {
            var request = RequestHelper.CreateRequest("device", Method.DELETE);
            request.AddQueryParameter("deviceid", deviceId);

            var communicationService = Mvx.IoCProvider.Resolve<ICommunicationService>();
            // The device id travels as the deviceid query parameter. Here the second Execute
            // argument is false, unlike in RegisterDevice.
            await communicationService.Execute(request, false);
        }
    }
}
