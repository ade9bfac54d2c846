/*
 * Connects the platform push-message service to the web backend's device registry and forwards
 * incoming messages to its own subscribers. Initialize must run first: it records in Available
 * whether the platform meets its requirements and, only if it does, subscribes to user state
 * changes, token refreshes and incoming messages. RefreshDeviceRegistration and
 * CancelDeviceRegistration do nothing while Available is false. Logging in triggers a registration
 * refresh whose callback registers the device with the latest AccessToken; logging out unregisters
 * the device by its device id.
 */
using System;
using Selnotor.DataModels;
using Selnotor.DataModels.Services;
using Selnotor.WebBackend;

namespace Selnotor.BusinessLayer.Services
{
    public sealed class CloudMessageService : ICloudMessageService
    {
        private readonly IPlatformCloudMessageService cloudMessageService;
        private readonly IDeviceWebRepository deviceWebRepository;
        private readonly IPlatformInformationService informationService;

        private readonly IUserService userService;

        public CloudMessageService(IUserService userService,
            IPlatformCloudMessageService cloudMessageService,
            IPlatformInformationService informationService,
            IDeviceWebRepository deviceWebRepository)
        {
            this.userService = userService;
            this.cloudMessageService = cloudMessageService;
            this.informationService = informationService;
            this.deviceWebRepository = deviceWebRepository;
        }

        public bool Available { get; private set; }
        public string AccessToken { get; private set; }

        public event EventHandler<CloudMessage> MessageReceived;

        public bool Initialize()
        {
            Available = this.cloudMessageService.CheckRequirements();

            // When the requirements fail, no handlers are attached, so this service raises no
            // events afterwards.
            if (!Available) return Available;
            
            this.userService.StateChanged += (sender, state) => {
                if (state == UserState.LoggedIn) {
                    RefreshDeviceRegistration();
                } else if (state == UserState.LoggedOut) {
                    DeregisterDevice();
                }
            };
                
            this.cloudMessageService.TokenRefreshed += (sender, s) => {
                // AccessToken is set only here, so RegisterDevice and CancelDeviceRegistration do
                // nothing until the platform has delivered a token.
                AccessToken = s;
            };

            this.cloudMessageService.MessageReceived += (sender, message) => {
                OnMessageReceived(message);
            };

            return Available;
        }

        public void RefreshDeviceRegistration() {
            if (!Available) return;
                
            if (this.userService.LoggedInAuthenticated) {
                // The token passed to the callback is not used; RegisterDevice reads AccessToken
                // instead, which the TokenRefreshed handler sets.
                this.cloudMessageService.RefreshRegistration(token => {
                    RegisterDevice();
                });
            }
        }

        public void CancelDeviceRegistration() {
            // Unregisters by push token and needs one, whereas DeregisterDevice, used on logout,
            // passes the device id.
            if (!Available || string.IsNullOrEmpty(AccessToken)) return;
            
            this.deviceWebRepository.UnregisterDevice(AccessToken);
        }

        private void RegisterDevice() {
            if (!Available || string.IsNullOrEmpty(AccessToken)) return;
                
            // The device record pairs the push token with the platform's device id and platform
            // name.
            var device = new Device(AccessToken, this.informationService.DeviceId, 
                this.informationService.PlatformName);
            this.deviceWebRepository.RegisterDevice(device);
        }

        private void DeregisterDevice() {
            if (!Available) return;            
            this.deviceWebRepository.UnregisterDevice(this.informationService.DeviceId);
        }
        
        private void OnMessageReceived(CloudMessage e) {
            MessageReceived?.Invoke(this, e);
        }
    }
}
