/*
 * Receives push messages and registers or unregisters this device; Initialize reports success as a
 * bool.
 */
using System;

namespace Selnotor.DataModels.Services
{
    public interface ICloudMessageService
    {
        event EventHandler<CloudMessage> MessageReceived;

        bool Initialize();
        void RefreshDeviceRegistration();
        void CancelDeviceRegistration();
    }
}
