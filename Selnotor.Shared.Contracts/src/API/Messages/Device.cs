namespace Selnotor.Shared.Contracts.API.Messages
{
    /// <summary>
    /// Defines a push notification device.
    /// </summary>
    public sealed class Device
    {
        /// <summary>
        /// Gets or sets the unique device token.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Gets or sets the device id.
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// Gets or sets the device platform.
        /// </summary>
        public string Platform { get; set; }
    }
}
