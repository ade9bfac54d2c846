/*
 * Reports the fixed platform identity, and reads the app's version name and the Android ID from
 * system services each time those properties are accessed.
 */
using Android.App;
using Android.Provider;
using Selnotor.DataModels.Services;

namespace Selnotor.Client.Android.Services
{
    public sealed class PlatformInformationService : IPlatformInformationService
    {
        public PlatformOS OS => PlatformOS.Android;

        public string PlatformName => "Android"; 

        public string ApplicationVersion => Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName;

        public string DeviceId => Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
    }
}
