/*
 * Settings screen built from the preferences resource. It makes the fragment's toolbar the action
 * bar, with an up arrow that always goes back. It also attaches a drawer toggle to the
 * DrawerView's drawer that hides the soft keyboard when the drawer opens. Full sync, about and
 * debug are linked to ViewModel commands, with debug hidden. OnDestroyView takes the toggle back
 * off the drawer.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Preference;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.AppCompat;
using MvvmCross.Platforms.Android.Views.Fragments;
using Selnotor.BusinessLayer.ViewModels;
using Selnotor.Client.Android.XamarinAddons.Listeners;
using Selnotor.Client.Android.Views;

namespace Selnotor.Client.Android.Fragments
{
    [MvxFragmentPresentation(typeof(DrawerViewModel),
        Resource.Id.fragment_frame,
        addToBackStack: true)]
    [global::Android.Runtime.Preserve(AllMembers = true)]
    [Register("PreferencesFragment")]
    public sealed class PreferencesFragment : MvxPreferenceFragment<PreferencesViewModel>, View.IOnClickListener
    {
        private MvxActivity MvxActivity => Activity as MvxActivity;
        private MvxActionBarDrawerToggle drawerToggle;

        public void OnClick(View v)
        {
            Activity.OnBackPressed();
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            SetTitle(GetString(Resource.String.settings));

            //prepare hamburger icon
            var toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar);

            if (toolbar != null)
            {
                MvxActivity.SetSupportActionBar(toolbar);
                if (MvxActivity.SupportActionBar != null)
                {
                    MvxActivity.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                    MvxActivity.SupportActionBar.SetDisplayShowTitleEnabled(true);
                    // The host activity must be a DrawerView, otherwise this cast, and the one in
                    // OnDestroyView, throws InvalidCastException.
                    drawerToggle = new MvxActionBarDrawerToggle(Activity, ((DrawerView)Activity).DrawerLayout,
                        Resource.String.openDrawer, Resource.String.closeDrawer);

                    // Hides the keyboard so it does not stay over the opened drawer.
                    drawerToggle.DrawerOpened += (sender, e) => { ((DrawerView)Activity)?.HideSoftKeyboard(); };

                    ((DrawerView)Activity).DrawerLayout.AddDrawerListener(drawerToggle);

                    // Unlike the debug screen, the navigation button here always goes back and
                    // never opens the drawer.
                    toolbar.SetNavigationOnClickListener(
                        new GenericClickListener(() => { Activity.OnBackPressed(); }));
                }
            }

            // The keys must exist in the preferences resource, otherwise FindPreference gives null
            // and adding the handler throws.
            var sync = FindPreference("pref_fullSync");
            sync.PreferenceClick += (sender, args) => { ViewModel.SyncCmd.Execute(null); };

            var aboutBtn = FindPreference("pref_about_btn");
            aboutBtn.PreferenceClick += (sender, args) => { ViewModel.AboutCmd.Execute(null); };

            var debugBtn = FindPreference("pref_debug_btn");
            debugBtn.PreferenceClick += (sender, args) => { ViewModel.DebugCmd.Execute(null); };
            // The debug entry is linked to DebugCmd but hidden from the list.
            debugBtn.Visible = false;
        }

        /// <summary>
        /// The drawer outlives this view, so the toggle added to it in OnViewCreated is removed.
        /// </summary>
        public override void OnDestroyView()
        {
            ((DrawerView)Activity).DrawerLayout.RemoveDrawerListener(drawerToggle);
            // The listener is removed before the base class tears the view down.
            base.OnDestroyView();
        }

        public override void OnCreatePreferences(Bundle p0, string p1)
        {
            // Runs before OnViewCreated, so the preferences looked up there already exist.
            AddPreferencesFromResource(Resource.Xml.preferences);
        }

        private void SetTitle(string title)
        {
            if (Activity != null)
            {
                Activity.Title = title;
                if (MvxActivity?.SupportActionBar != null)
                {
                    MvxActivity.SupportActionBar.Title = title;
                }
            }
        }
    }
}
