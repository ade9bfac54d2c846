/*
 * Read-only platform facts: OS, platform name, app version and device id.
 */
namespace Selnotor.DataModels.Services
{
    public interface IPlatformInformationService
    {
        PlatformOS OS { get; }

        string PlatformName { get; }

        string ApplicationVersion { get; }

        string DeviceId { get; }
    }
}
