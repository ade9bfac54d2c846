/*
 * An MvvmCross messenger message that carries a count of open amendments, which is zero when the
 * sender does not pass one.
 */
using MvvmCross.Plugin.Messenger;

namespace Selnotor.BusinessLayer.ApplicationMessages
{
    public sealed class AmendmentOpenCountChanged : MvxMessage
    {
        public AmendmentOpenCountChanged(object sender, int openCount = 0) : base(sender)
        {
            OpenCount = openCount;
        }

        public int OpenCount { get; }
    }
}
