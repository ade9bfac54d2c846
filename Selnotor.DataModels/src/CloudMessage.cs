/*
 * A push message with sender, recipient, type, string ids, title and body; an unset MessageType is
 * Unknown, the zero value.
 */
namespace Selnotor.DataModels
{
    public enum CloudMessageType
    {
        Unknown = 0,
        Amendment = 10
    }

    public sealed class CloudMessage
    {
        public string From { get; set; }
        public string To { get; set; }

        public CloudMessageType MessageType { get; set; }

        public string[] Ids { get; set; }

        public string Title { get; set; }
        public string Body { get; set; }
    }
}
