/*
 * Contract for registering a device and for unregistering one by its identifier.
 */
using System.Threading.Tasks;
using Selnotor.DataModels;

namespace Selnotor.WebBackend
{
    public interface IDeviceWebRepository
    {
        Task RegisterDevice(Device data);
        Task UnregisterDevice(string deviceId);
    }
}
