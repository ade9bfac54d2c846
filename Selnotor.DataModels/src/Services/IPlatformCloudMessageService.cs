/*
 * Platform push layer: message and token events, a requirements check, and a registration refresh
 * that reports through a callback.
 */
using System;

namespace Selnotor.DataModels.Services
{
    public interface IPlatformCloudMessageService
    {
        event EventHandler<CloudMessage> MessageReceived;

        event EventHandler<string> TokenRefreshed;

        bool CheckRequirements();

        void RefreshRegistration(Action<string> completed);
    }
}
