/*
 * Debug preference screen built from preferences_debug and titled "Debug". It makes the fragment's
 * toolbar the action bar, with a drawer toggle and a navigation handler. It links five preferences
 * to ViewModel maintenance methods: copy or delete the cache database, copy cache files, and
 * download or upload data. OnDestroyView takes the toggle back off the drawer.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Preference;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.AppCompat;
using MvvmCross.Platforms.Android.Views.Fragments;
using Selnotor.BusinessLayer.ViewModels;
using Selnotor.Client.Android.XamarinAddons.Listeners;

namespace Selnotor.Client.Android.Fragments
{
    [MvxFragmentPresentation(typeof(DrawerViewModel),
        Resource.Id.fragment_frame,
        addToBackStack: true)]
    [global::Android.Runtime.Preserve(AllMembers = true)]
    [Register("PreferencesDebugFragment")]
    public sealed class PreferencesDebugFragment : MvxPreferenceFragment<PreferencesDebugViewModel>
    {
        /// <summary>
        /// Null when the hosting activity is not an MvxActivity.
        /// </summary>
        private MvxActivity MvxActivity => Activity as MvxActivity;
        private MvxActionBarDrawerToggle drawerToggle;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            SetTitle("Debug");

            //prepare hamburger icon
            var toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar);
            // The drawer belongs to the host activity, so it is looked up there and not in this
            // fragment's view.
            var mDrawer = Activity.FindViewById<DrawerLayout>(Resource.Id.drawer_layout);

            if (toolbar != null)
            {
                MvxActivity.SetSupportActionBar(toolbar);
                if (MvxActivity.SupportActionBar != null)
                {
                    MvxActivity.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                    MvxActivity.SupportActionBar.SetDisplayShowTitleEnabled(true);
                    MvxActivity.SupportActionBar.SetDisplayShowCustomEnabled(true);
                    // The indicator is on while the toggle is built, but it is turned off once the
                    // toggle is attached below.
                    drawerToggle = new MvxActionBarDrawerToggle(Activity, mDrawer, Resource.String.openDrawer, Resource.String.closeDrawer)
                    {
                        DrawerIndicatorEnabled = true
                    };

                    toolbar.SetNavigationOnClickListener(
                        new GenericClickListener(() =>
                        {
                            // With the indicator off, as set below, the navigation button goes
                            // back; the drawer opens only if the indicator is turned on again.
                            if (!drawerToggle.DrawerIndicatorEnabled)
                            {
                                Activity.OnBackPressed();
                            }
                            else
                            {
                                mDrawer.OpenDrawer(GravityCompat.Start);
                            }
                        }));

                    // The toggle must listen to the drawer so it follows opening and closing.
                    mDrawer.AddDrawerListener(drawerToggle);
                    drawerToggle.DrawerIndicatorEnabled = false;
                }
            }

            // Each key must exist in preferences_debug, otherwise FindPreference gives null and
            // adding the handler throws.
            var db = FindPreference("pref_copydb");
            db.PreferenceClick += (sender, args) => { ViewModel.CopyCacheDb(); };

            var dbDel = FindPreference("pref_deletedb");
            dbDel.PreferenceClick += (sender, args) => { ViewModel.DeleteCacheDb(); };

            var files = FindPreference("pref_copyfiles");
            files.PreferenceClick += (sender, args) => { ViewModel.CopyCacheFiles(); };

            var download = FindPreference("pref_download");
            download.PreferenceClick += (sender, args) => { ViewModel.DownloadDataFromServer(); };

            var upload = FindPreference("pref_upload");
            upload.PreferenceClick += (sender, args) => { ViewModel.UploadDataToServer(); };
        }

        /// <summary>
        /// The drawer outlives this view, so the toggle added to it in OnViewCreated is removed.
        /// </summary>
        public override void OnDestroyView()
        {
            // The null check lets the fragment be torn down when the activity has no drawer.
            Activity.FindViewById<DrawerLayout>(Resource.Id.drawer_layout)?.RemoveDrawerListener(drawerToggle);
            base.OnDestroyView();
        }

        /// <summary>
        /// AndroidX calls this before the view is created, so the FindPreference calls in
        /// OnViewCreated find these entries.
        /// </summary>
        public override void OnCreatePreferences(Bundle p0, string p1)
        {
            AddPreferencesFromResource(Resource.Xml.preferences_debug);
        }

        /// <summary>
        /// Sets both the activity title and the support action bar title, and does nothing when the
        /// fragment is detached.
        /// </summary>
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
