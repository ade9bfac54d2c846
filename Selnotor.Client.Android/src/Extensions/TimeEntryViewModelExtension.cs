/*
 * Sorts a time entry into one of four view kinds. A productive entry is placed by whether its cost
 * center and sub cost center are set, and a non-productive one is an Absence. The template
 * selectors cast the result to an int view type and back.
 */
using Selnotor.BusinessLayer.ViewModels;

namespace Selnotor.Client.Android.Extensions
{
    public static class TimeEntryViewModelExtension
    {
        public static TimeEntryViewViewType ViewType(this TimeEntryViewModel vm)
        {
            if (vm.TimeEntry.Type.IsProductive == true && vm.TimeEntry.Costcenter == null)
            {
                return TimeEntryViewViewType.TimeEntryWithoutCostcenter;
            }
            else if (vm.TimeEntry.Type.IsProductive == true && vm.TimeEntry.Costcenter != null &&
                     vm.TimeEntry.SubCostcenter == null)
            {
                return TimeEntryViewViewType.TimeEntryWithCostcenter;
            }
            else if (vm.TimeEntry.Type.IsProductive == true && vm.TimeEntry.Costcenter != null &&
                     vm.TimeEntry.SubCostcenter != null)
            {
                return TimeEntryViewViewType.TimeEntryWithCostcenterAndSubconstcenter;
            }
            else if (vm.TimeEntry.Type.IsProductive == false)
            {
                return TimeEntryViewViewType.Absence;
            }

            return TimeEntryViewViewType.TimeEntryWithoutCostcenter;
        }

        /// <summary>
        /// The member order gives view types 0 to 3. The selectors only cast, so each layout switch
        /// must name every member it should handle.
        /// </summary>
        public enum TimeEntryViewViewType
        {
            TimeEntryWithoutCostcenter,
            TimeEntryWithCostcenter,
            TimeEntryWithCostcenterAndSubconstcenter,
            Absence
        }
    }
}
