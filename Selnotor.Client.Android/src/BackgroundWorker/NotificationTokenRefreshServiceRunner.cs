/*
 * Listens for Firebase instance-ID events, and on a token refresh writes only a log line. When
 * created, it loads NLog from assets/nlog.config if no configuration is set yet.
 */
using Android.App;
using Firebase.Iid;

namespace Selnotor.Client.Android.BackgroundWorker
{
    [global::Android.Runtime.Preserve(AllMembers = true)]
    [Service()]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public sealed class NotificationTokenRefreshServiceRunner : FirebaseInstanceIdService
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public override void OnCreate()
        {
            base.OnCreate();

            ReloadLogging();
        }

        public override void OnTokenRefresh()
        {
            Logger.Info("Notification Token refresh requested by notification service.");
        }

        private void ReloadLogging()
        {
            // A configuration that is already loaded is kept rather than replaced.
            if (NLog.LogManager.Configuration == null)
            {
                NLog.LogManager.Configuration = new NLog.Config.XmlLoggingConfiguration("assets/nlog.config");
                NLog.LogManager.ReconfigExistingLoggers();
            }
        }
    }
}
