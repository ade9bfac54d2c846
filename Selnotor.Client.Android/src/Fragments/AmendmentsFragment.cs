/*
 * Shows the amendments list inside the drawer host and titles it. It gives the list's recycler
 * view a template selector, so items can use different layouts. OnCreate opts into the options
 * menu, which leads Android to call OnCreateOptionsMenu; that method inflates the amendment menu.
 * The base handler then receives every selected item.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Selnotor.BusinessLayer.ViewModels;
using Selnotor.Client.Android.Fragments.Amendments;

using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Selnotor.Client.Android.Fragments
{
    [MvxFragmentPresentation(typeof(DrawerViewModel), Resource.Id.DrawerContent)]
    [Register(nameof(AmendmentsFragment))]
    public sealed class AmendmentsFragment : DrawerFragmentBase<AmendmentsViewModel>
    {
        protected override int Layout => Resource.Layout.fragment_amendments;
        protected override int ToolbarId => Resource.Id.toolbar;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
        }

#pragma warning disable CS0618
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The title is set before the base call inflates and returns the view.
            SetTitle(GetString(Resource.String.amendments));

            View view = base.OnCreateView(inflater, container, savedInstanceState);

            // Assign Template Selector
            MvxRecyclerView rvAmendments = view.FindViewById<MvxRecyclerView>(Resource.Id.rvAmendments);
            // This needs the view the base call just inflated. It assumes fragment_amendments
            // contains rvAmendments; if the id is absent, the lookup returns null and this line
            // throws.
            rvAmendments.Adapter.ItemTemplateSelector = new AmendmentsTemplateSelector();

            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            // Adds the amendment menu's items after the base implementation has had its turn with
            // the same menu.
            inflater.Inflate(Resource.Menu.menu_amendment, menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Every item is handled by the base implementation.
            return base.OnOptionsItemSelected(item);
        }
    }
}
