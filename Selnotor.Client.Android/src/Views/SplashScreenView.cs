/*
 * Launcher activity that shows the splash layout in portrait while MvvmCross starts. NoHistory
 * keeps it off the back stack, and when it is not the task root, as on a relaunch into a running
 * task, it finishes at once.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using MvvmCross.Platforms.Android.Views;

namespace Selnotor.Client.Android.Views
{
    [Activity(Label = "Selnotor"
    , MainLauncher = true
    , Icon = "@drawable/appicon"
    , Theme = "@style/AppTheme.Splash"
    , ScreenOrientation = ScreenOrientation.Portrait
    , NoHistory = true
    )]
    public class SplashScreenView : MvxSplashScreenActivity
    {
        public SplashScreenView()
            : base(Resource.Layout.splash_screen)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            if (!IsTaskRoot)
                Finish();
        }
    }
}
