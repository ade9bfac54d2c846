/*
 * Receives Firebase messages and copies fixed keys from the message data into an FcmSelnotorData.
 * Then, on a thread-pool task, it makes sure MvvmCross is set up and passes the data and sender to
 * IPlatformCloudMessenger. OnCreate loads the NLog configuration from assets when none is set, so
 * Logger has somewhere to write. The try covers only building the data, because the task may still
 * be running after OnMessageReceived returns.
 */
using Android.App;
using Firebase.Messaging;
using MvvmCross;
using MvvmCross.Platforms.Android.Core;
using System;
using System.Threading.Tasks;
using Selnotor.Client.Android.Model;
using Selnotor.Client.Android.Services;

namespace Selnotor.Client.Android.BackgroundWorker
{

    [global::Android.Runtime.Preserve(AllMembers = true)]
    [Service()]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public sealed class NotificationListenerServiceRunner : FirebaseMessagingService
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public override void OnCreate()
        {
            base.OnCreate();

            ReloadLogging();
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            Logger.Info("Message Recieved from {0}.", message.From);
            try
            {
                // Every key must be present and Badge must be an integer, otherwise the lookup or
                // int.Parse throws, the catch logs it and nothing is delivered. Ids "7,9" becomes
                // two ids.
                var notificationData = new FcmSelnotorData
                {
                    NotificationType = message.Data["NotificationType"],
                    User = message.Data["User"],
                    Badge = int.Parse(message.Data["Badge"]),
                    Ids = message.Data["Ids"].Split(','),
                    Title = message.Data["Title"],
                    Body = message.Data["Body"]
                };

                Task.Run(() =>
                {
                    // The MvvmCross setup fills the IoC container, so it is made available and
                    // initialized before IPlatformCloudMessenger is resolved.
                    var setup = MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext);
                    setup.EnsureInitialized();

                    var client = Mvx.IoCProvider.Resolve<IPlatformCloudMessenger>();
                    client.DeliverMessage(message.From, notificationData);
                });
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        private void ReloadLogging()
        {
            // The configuration is loaded only while none exists, so a repeated OnCreate or
            // another service keeps the one already loaded.
            if (NLog.LogManager.Configuration == null)
            {
                    NLog.LogManager.Configuration = new NLog.Config.XmlLoggingConfiguration("assets/nlog.config");
                    NLog.LogManager.ReconfigExistingLoggers();
                }
        }
    }
}
