/*
 * A drawer fragment that shows the monthly overview layout in the fragment_frame of
 * DrawerViewModel, without adding to the back stack. The toolbar title follows ViewModel.Title: it
 * is set at creation and set again whenever the ViewModel reports that DisplayedDate changed. The
 * options menu offers previous month, next month and PDF, each tinted and routed to the matching
 * ViewModel command.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Selnotor.BusinessLayer.ViewModels;

namespace Selnotor.Client.Android.Fragments
{
    [MvxFragmentPresentation(typeof(DrawerViewModel),
        Resource.Id.fragment_frame,
        false)]
    [global::Android.Runtime.Preserve(AllMembers = true)]
    [Register("MonthOverviewFragment")]
    public sealed class MonthOverviewFragment : DrawerFragmentBase<MonthlyOverviewViewModel>
    {
        #region DrawerFragmentBase Members

        protected override int Layout => Resource.Layout.monthlyoverview_layout;

        protected override int ToolbarId => Resource.Id.toolbar;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this flag Android does not call OnCreateOptionsMenu for this fragment.
            HasOptionsMenu = true;
            UpdateTitle();
        }

        public override void OnViewModelSet()
        {
            base.OnViewModelSet();

            if (ViewModel == null)
            {
                return;
            }

            // The title is refreshed only when DisplayedDate changes; changes to other properties
            // leave it as it was.
            ViewModel.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(ViewModel.DisplayedDate))
                {
                    UpdateTitle();
                }
            };
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            inflater.Inflate(Resource.Menu.menu_monthlyoverview, menu);
            // Tinting happens after inflating, because FindItem can only return items that are
            // already in the menu.
            ApplyActionBarTint(menu, Resource.Id.action_showPdf);
            ApplyActionBarTint(menu, Resource.Id.action_previousmonth);
            ApplyActionBarTint(menu, Resource.Id.action_nextmonth);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.action_previousmonth:
                    ViewModel.GoToPreviousMonth.Execute(null);
                    return true;

                case Resource.Id.action_nextmonth:
                    ViewModel.GoToNextMonth.Execute(null);
                    return true;

                case Resource.Id.action_showPdf:
                    ViewModel.ShowAsPdfCmd.Execute(null);
                    return true;

                // Items not handled here, such as the home button, are passed to the base
                // fragment.
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        #endregion DrawerFragmentBase Members

        #region Internals

        private void UpdateTitle()
        {
            SetTitle(ViewModel.Title);
        }

        #endregion Internals
    }
}
