/*
 * An MvvmCross messenger message asking subscribers to reset the client, tagged with a reason that
 * falls back to Unknown when none is given.
 */
using MvvmCross.Plugin.Messenger;

namespace Selnotor.BusinessLayer.ApplicationMessages
{
    public sealed class ResetClient : MvxMessage
    {
        public ResetClient(
            object sender,
            ResetClientReason reason = ResetClientReason.Unknown)
            : base(sender)
        {
            Reason = reason;
        }

        public ResetClientReason Reason { get; }
    }

    public enum ResetClientReason
    {
        /// <summary>
        /// Default reason, used when the constructor receives none.
        /// </summary>
        Unknown,
        Logout,
        Login,
        LoginFailed
    }
}
