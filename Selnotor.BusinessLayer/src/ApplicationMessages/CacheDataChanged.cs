/*
 * An MvvmCross messenger message with no payload beyond its sender.
 */
using MvvmCross.Plugin.Messenger;

namespace Selnotor.BusinessLayer.ApplicationMessages
{
    public sealed class CacheDataChanged : MvxMessage
    {
        public CacheDataChanged(object sender) : base(sender)
        {
        }
    }
}
