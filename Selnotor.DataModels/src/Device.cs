/*
 * Push registration data for one device; the constructor takes token, device id and platform in
 * that order.
 */
namespace Selnotor.DataModels
{
    public sealed class Device
    {
        public Device(string token, string deviceid, string platform)
        {
            Token = token;
            DeviceId = deviceid;
            Platform = platform;
        }

        public string Token { get; set; }
        public string Platform { get; set; }
        public string DeviceId { get; set; }
    }
}
