/*
 * Picks the calendar row layout for a time entry view model. SelectItemViewType casts its
 * ViewType() to an int, and GetItemLayoutId casts that back to one of three time-entry layouts or
 * the absence layout.
 */
using Android.Views;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using Selnotor.BusinessLayer.ViewModels;
using static Selnotor.Client.Android.Extensions.TimeEntryViewModelExtension;

namespace Selnotor.Client.Android.Fragments.Calendar
{
    public sealed class CalendarTimeEntryTemplateSelector : MvxTemplateSelector<TimeEntryViewModel>
    {
        public override int GetItemLayoutId(int fromViewType)
        {
            // Each enum member has its own calendar layout. Entries with a cost center but no sub
            // cost center use the with_costcenter layout.
            switch ((TimeEntryViewViewType)fromViewType)
            {
                case TimeEntryViewViewType.TimeEntryWithoutCostcenter:
                    return Resource.Layout.simpleitem_timeentry_calendar_without_costcenter_layout;
                case TimeEntryViewViewType.TimeEntryWithCostcenter:
                    return Resource.Layout.simpleitem_timeentry_calendar_with_costcenter_layout;
                case TimeEntryViewViewType.TimeEntryWithCostcenterAndSubconstcenter:
                    return Resource.Layout.simpleitem_timeentry_calendar_with_costandsubcenter_layout;
                case TimeEntryViewViewType.Absence:
                    return Resource.Layout.simpleitem_absence_calendar_layout;
                // An int that is not a member of the enum gets the without-costcenter layout, the
                // same as TimeEntryWithoutCostcenter.
                default:
                        return Resource.Layout.simpleitem_timeentry_calendar_without_costcenter_layout;
            }
        }

        protected override int SelectItemViewType(TimeEntryViewModel forItemObject)
        {
            return (int)forItemObject.ViewType();
        }
    }
}
