/*
 * Picks the row layout for amendment list items from the kind of their time entry.
 * SelectItemViewType casts ViewType() of the item's TimeEntryVM to an int, and GetItemLayoutId
 * casts it back to choose one of four amendment layouts.
 */
using Android.Views;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using Selnotor.BusinessLayer.ViewModels;
using Selnotor.Client.Android.Extensions;
using static Selnotor.Client.Android.Extensions.TimeEntryViewModelExtension;

namespace Selnotor.Client.Android.Fragments.Amendments
{
    public sealed class AmendmentsTemplateSelector : MvxTemplateSelector<AmendmentListItemViewModel>
    {
        public override int GetItemLayoutId(int fromViewType)
        {
            // Layout names do not match the member names. For example, TimeEntryWithCostcenter
            // uses the without_subcostcenter layout, and Absence uses the without_costandsubcenter
            // layout.
            switch ((TimeEntryViewViewType)fromViewType)
            {
                case TimeEntryViewViewType.TimeEntryWithoutCostcenter:
                    return Resource.Layout.simpleitem_amendment_layout;
                case TimeEntryViewViewType.TimeEntryWithCostcenter:
                    return Resource.Layout.simpleitem_amendment_without_subcostcenter_layout;
                case TimeEntryViewViewType.TimeEntryWithCostcenterAndSubconstcenter:
                    return Resource.Layout.simpleitem_amendment_time_entry_layout;
                case TimeEntryViewViewType.Absence:
                    return Resource.Layout.simpleitem_amendment_without_costandsubcenter_layout;
                // An int outside the enum falls back to the same layout as
                // TimeEntryWithoutCostcenter.
                default:
                    return Resource.Layout.simpleitem_amendment_layout;
            }
        }

        protected override int SelectItemViewType(AmendmentListItemViewModel forItemObject)
        {
            // The kind comes from the nested time entry view model, not from the amendment item
            // itself.
            return (int)forItemObject.TimeEntryVM.ViewType();
        }
    }
}
