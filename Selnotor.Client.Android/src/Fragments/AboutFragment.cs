/*
 * Shows the about screen inside the drawer host's content area, with its own layout and toolbar,
 * and switches off the drawer indicator once the view exists.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Selnotor.BusinessLayer.ViewModels;

namespace Selnotor.Client.Android.Fragments
{
    [MvxFragmentPresentation(typeof(DrawerViewModel), Resource.Id.DrawerContent)]
    [Register(nameof(AboutFragment))]
    public sealed class AboutFragment : DrawerFragmentBase<AboutViewModel>
    {
        protected override int Layout => Resource.Layout.fragment_about;
        protected override int ToolbarId => Resource.Id.toolbar;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Set after base.OnViewCreated, so the base view setup has already run when the
            // indicator is switched off.
            DrawerIndicatorEnabled = false;
        }
    }
}
