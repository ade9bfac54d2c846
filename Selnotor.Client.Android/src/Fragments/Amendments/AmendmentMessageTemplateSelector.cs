/*
 * Chooses the row layout for amendment messages in an MvvmCross RecyclerView. SelectItemViewType
 * gives each message a view type, and GetItemLayoutId maps it to the sent or received layout, with
 * unknown types falling back to sent.
 */
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using Selnotor.DataModels.Models;

namespace Selnotor.Client.Android.Fragments.Amendments
{
    /// <summary>
    /// View type 1 is a sent message and 2 a received one; only ControllerToUser counts as received.
    /// </summary>
    public sealed class AmendmentMessageTemplateSelector : MvxTemplateSelector<AmendmentMessage>
    {
        public override int GetItemLayoutId(int fromViewType)
        {
            switch (fromViewType)
            {
                case 1:
                    return Resource.Layout.simpleitem_message_sent;
                case 2:
                    return Resource.Layout.simpleitem_message_received;
                default:
                    return Resource.Layout.simpleitem_message_sent;
            }
        }

        protected override int SelectItemViewType(AmendmentMessage forItemObject)
        {
            // Every direction other than ControllerToUser, including values added later to the
            // enum, is shown as sent.
            return forItemObject.Direction != MessageDirection.ControllerToUser ? 1 : 2;
        }
    }
}
