using Newtonsoft.Json;
using Selnotor.BusinessLayer.Services;

namespace Selnotor.Client.Android.Model
{
    /// <summary>
    /// Payload of a server push message, deserialized with Newtonsoft.Json. The property names must
    /// match the payload keys.
    /// </summary>
    public sealed class FcmSelnotorData
    {
        /// <summary>
        /// Type of the notification (background-notification...)
        /// </summary>
        public string NotificationType { get; set; }

        /// <summary>
        /// Amount of objects to sync (first varialbe in "[Syncer-Type;2][LastChanged;100][Syncer-Type;1]") 
        /// This can also be interpreted as the badge.
        /// </summary>
        public int Badge { get; set; }

        /// <summary>
        /// Ids of the objects which have to be synced ("[Syncer-Type;2][LastChanged;100][Syncer-Type;1]" without the amount of 
        /// objects to sync in case of a "background-notification" with a BackgroundSync)
        /// </summary>
        public string[] Ids { get; set; }

        /// <summary>
        /// User the notification is targeted for
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// Title of the foreground notification notification = new Notification{...})
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Body/Content of the foreground notification
        /// </summary>
        public string Body { get; set; }
    }
}
