/*
 * Interface for passing a message's sender and its FcmSelnotorData payload to an implementation.
 */
using Selnotor.Client.Android.Model;
using System.Linq;

namespace Selnotor.Client.Android.Services
{
    internal interface IPlatformCloudMessenger {
        void DeliverMessage(string from, FcmSelnotorData data);
    }
}
