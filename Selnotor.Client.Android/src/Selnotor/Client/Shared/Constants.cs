/*
 * Compile-time constants for the Service Bus listen connection string, which uses a shared access
 * signature key, and the notification hub name.
 */
namespace Selnotor.Client.Shared
{
    public static class Constants {
        public const string ListenConnectionString = "Endpoint=sb://YOUR_NAMESPACE.servicebus.windows.net/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_SHARED_ACCESS_KEY";
        public const string NotificationHubName = "YOUR_NOTIFICATION_HUB_NAME";
    }
}
