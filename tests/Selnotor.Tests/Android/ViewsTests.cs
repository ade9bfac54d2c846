/*
 * Runs the whole Android app inside the test process against a local server and checks that each
 * screen is shown and bound to its view model. InitializeAsync starts the server and copies the
 * app's Resources, Assets and Properties into a temp folder, pointing their backend address at
 * that server. It aims the Android host, settings and Realm at the folder and installs
 * StartActivity and ActivityFinished callbacks that create activities and drive their lifecycle.
 * The test then waits for each activity (Shown) or fragment (Fragment) to be resumed, checks its
 * binding and, for activities, presses back (Back). DisposeAsync removes the callbacks, stops the
 * server and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Navigation;
using Microsoft.AspNetCore.Builder;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using Plugin.Settings;
using Realms;
using Selnotor.BusinessLayer.Services.SyncTasks;
using Selnotor.BusinessLayer.ViewModels;
using Selnotor.BusinessLayer.ViewModels.NavigationModels;
using Selnotor.Client.Android;
using Selnotor.Client.Android.Fragments;
using Selnotor.Client.Android.Views;
using Selnotor.DataCache;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;
using Selnotor.Tests.BusinessLayer;
using Xunit;
using Resource = Selnotor.Client.Android.Resource;

namespace Selnotor.Tests.Android
{
    /// <summary>
    /// The app on the Android stand-in, started as the phone starts it: each activity and fragment is
    /// shown by the presenter and its layout is bound to its view model.
    /// </summary>
    [Collection(MvxCollection.Name)]
    public sealed class ViewsTests : IAsyncLifetime
    {
        /// <summary>
        /// Unique temp root for this test instance. The app files go to app/, Realm to files/, and
        /// the debug copy actions are checked under sdcard/Download of it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "selnotor-android-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every activity the StartActivity callback created, in creation order. It is locked both
        /// where the callback adds to it and where Shown reads it.
        /// </summary>
        private readonly List<Activity> activities = new List<Activity>();
        private WebApplication server;

        [Fact]
        public async Task EachScreenIsShownThroughThePresenterAndBoundToItsViewModel()
        {
            // Waits for the splash view to be resumed and then for its Started task, before the
            // login screen is looked for.
            await (await Shown<SplashScreenView>()).Started;
            var login = await Shown<LoginView>();
            // Fills the three login fields through the views. The next assert shows that the
            // binding carried the typed username into the view model.
            Type(login, Resource.Id.username, AppHost.Username);
            Type(login, Resource.Id.password, AppHost.Password);
            Type(login, Resource.Id.domain, AppHost.Domain);
            Assert.Equal(AppHost.Username, login.ViewModel.Username);
            // The click logs in against the local server with the AppHost credentials; the drawer
            // appears only once that succeeds.
            login.FindViewById(Resource.Id.login).PerformClick();

            var drawer = await Shown<DrawerView>();
            Assert.Equal(drawer.ViewModel.Fullname, drawer.FindViewById<TextView>(Resource.Id.drawer_fullname).Text);
            Assert.False(string.IsNullOrWhiteSpace(drawer.ViewModel.Fullname));
            // The success message was shown as a toast and recorded by the Android host.
            Assert.Contains(drawer.GetString(Resource.String.login_success_server), global::Android.Host.Toasts);
            // Forces a sync and waits until at least one job is in the local repository, so the
            // following screens have data.
            SyncTaskHelper.SyncWithServerForced();
            await AppHost.Until(() => Mvx.IoCProvider.Resolve<IRepository<Job>>().GetAll().Any());

            var menu = drawer.FindViewById<NavigationView>(Resource.Id.nav_view);
            menu.PerformItemSelected(Resource.Id.nav_home);
            var month = await Fragment<MonthOverviewFragment>(drawer);
            // The month view holds one child per day of its view model's month.
            Assert.Equal(month.ViewModel.DaysOfMonth.Count(), month.View.FindViewById<ViewGroup>(Resource.Id.days).ChildCount);

            menu.PerformItemSelected(Resource.Id.nav_calendar);
            var calendar = await Fragment<CalendarFragment>(drawer);
            calendar.View.FindViewById(Resource.Id.fab_add_rapport).PerformClick();
            // The report screen counts as bound once its date field has text.
            await Back(await Shown<RapportView>(), v => v.FindViewById<TextView>(Resource.Id.date).Text.Length > 0);
            calendar.View.FindViewById(Resource.Id.fab_add_absence).PerformClick();
            await Back(await Shown<AbsenceView>(), v => v.ViewModel.TimeEntryContext != null);

            menu.PerformItemSelected(Resource.Id.nav_amendment);
            var amendments = await Fragment<AmendmentsFragment>(drawer);
            var list = amendments.View.FindViewById<ViewGroup>(Resource.Id.rvAmendments);
            // Waits until both amendments from the sync are in the list; AmendmentsTests also
            // expects two open ones after a sync.
            await AppHost.Until(() => list.ChildCount == 2);
            list.GetChildAt(0).PerformClick();
            // The first amendment's screen shows exactly one entry in its new-amendment area.
            await Back(await Shown<AmendmentView>(), v => v.FindViewById<ViewGroup>(Resource.Id.amendmentNew).ChildCount == 1);
            // An amendment that is no longer there shows a screen without messages.
            await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<AmendmentViewModel, GuidNavigation>(new GuidNavigation { Guid = Guid.NewGuid() });
            await Back(await Shown<AmendmentView>(), v => v.FindViewById<ViewGroup>(Resource.Id.amendmentResponseList).ChildCount == 0);

            menu.PerformItemSelected(Resource.Id.nav_settings);
            var settings = await Fragment<PreferencesFragment>(drawer);
            settings.FindPreference("pref_about_btn").PerformClick();
            await Fragment<AboutFragment>(drawer);
            // The debug preferences are opened through the navigation service, not by a preference
            // click.
            await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<PreferencesDebugViewModel>();
            var debug = await Fragment<PreferencesDebugFragment>(drawer);
            debug.FindPreference("pref_copydb").PerformClick();
            debug.FindPreference("pref_copyfiles").PerformClick();
            // Exactly one .realm file must be in the Realm folder; its name is used to find the
            // copies.
            var database = Assert.Single(Directory.GetFiles(Path.Combine(folder, "files"), "*.realm"));
            // pref_copydb put the database into sdcard/Download, and pref_copyfiles put a copy of
            // the files folder under sdcard/Download/files.
            Assert.True(File.Exists(Path.Combine(folder, "sdcard", "Download", Path.GetFileName(database))));
            Assert.True(File.Exists(Path.Combine(folder, "sdcard", "Download", "files", Path.GetFileName(database))));
            debug.FindPreference("pref_deletedb").PerformClick();
            // pref_deletedb removes the database file itself.
            Assert.False(File.Exists(database));
            debug.FindPreference("pref_download").PerformClick();
            // pref_download fetches the data again, so jobs reappear in the new database.
            await AppHost.Until(() => Mvx.IoCProvider.Resolve<IRepository<Job>>().GetAll().Any());
        }

        public async Task InitializeAsync()
        {
            string url;
            (server, url) = await SelnotorServer.ServerHost.Start("http://127.0.0.1:0");
            var app = Path.Combine(folder, "app");
            foreach (var file in new[] { "Resources", "Assets", "Properties" }.SelectMany(d => Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, d), "*", SearchOption.AllDirectories)))
            {
                var copy = Path.Combine(app, Path.GetRelativePath(AppContext.BaseDirectory, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.WriteAllText(copy, File.ReadAllText(file).Replace("http://localhost:5080", url));
            }

            global::Android.Host.AppDirectory = app;
            global::Android.Host.DataDirectory = folder;
            CrossSettings.DataFolder = folder;
            // Realm goes into folder/files; that is where the database is looked for after
            // pref_copydb.
            RealmConfiguration.DefaultFolder = Directory.CreateDirectory(Path.Combine(folder, "files")).FullName;
            // Plays the OS for startActivity. It builds the intent's component type with its
            // parameterless constructor, records it, and runs create, start and resume in that
            // order before returning. The caller and request code are ignored.
            global::Android.Host.StartActivity = (caller, intent, requestCode) =>
            {
                var activity = (Activity)Activator.CreateInstance(intent.Component.Type);
                activity.Intent = intent;
                lock (activities) activities.Add(activity);
                activity.PerformCreate(null);
                activity.PerformStart();
                activity.PerformResume();
            };
            // Finishing runs pause, stop and destroy at once, which is why Back can assert
            // Destroyed right after OnBackPressed.
            global::Android.Host.ActivityFinished = activity =>
            {
                activity.PerformPause();
                activity.PerformStop();
                activity.PerformDestroy();
            };

            // A fresh IoC container before the application's OnCreate, so no registrations from an
            // earlier test are reused.
            Mvx.IoCProvider = new MvxIoCProvider();
            var application = new SelnotorApplication();
            application.OnCreate();
            // Launches the splash screen as the launcher would, with no request code (-1).
            global::Android.Host.StartActivity(application, new Intent(application, typeof(SplashScreenView)), -1);
        }

        public async Task DisposeAsync()
        {
            // Clears the callbacks so later code cannot start activities into this test's list.
            global::Android.Host.StartActivity = null;
            global::Android.Host.ActivityFinished = null;
            await server.StopAsync();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Returns the newest activity of type T that is in the Resumed state. It polls through
        /// AppHost.Until, which fails the test after about 30 seconds.
        /// </summary>
        private async Task<T> Shown<T>() where T : Activity
        {
            T Find()
            {
                lock (activities) return activities.OfType<T>().LastOrDefault(a => a.State == ActivityState.Resumed);
            }

            await AppHost.Until(() => Find() != null);
            // Looked up again because Until only waits and returns nothing.
            return Find();
        }

        private static async Task<T> Fragment<T>(MvxActivity host) where T : AndroidX.Fragment.App.Fragment
        {
            // A fragment counts as shown once it has a view and is resumed. Single then requires
            // that the fragment manager holds only one fragment of T.
            await AppHost.Until(() => host.SupportFragmentManager.Fragments.OfType<T>().Any(f => f.View != null && f.IsResumed));
            var fragment = host.SupportFragmentManager.Fragments.OfType<T>().Single();
            // The fragment's binding context must have its own view model as data context.
            Assert.Same(((IMvxFragmentView)fragment).ViewModel, ((IMvxFragmentView)fragment).BindingContext.DataContext);
            return fragment;
        }

        /// <summary>The screen shows its view model's data; then Back closes it.</summary>
        private static async Task Back<T>(T activity, Func<T, bool> bound) where T : MvxActivity
        {
            await AppHost.Until(() => bound(activity));
            Assert.Same(activity.ViewModel, activity.BindingContext.DataContext);
            // Back closes the screen synchronously through the ActivityFinished callback.
            activity.OnBackPressed();
            Assert.Equal(ActivityState.Destroyed, activity.State);
        }

        private static void Type(Activity activity, int id, string text)
        {
            var view = activity.FindViewById<EditText>(id);
            // Focuses the field before setting its text, as a user typing would.
            view.RequestFocus();
            view.Text = text;
        }
    }
}
