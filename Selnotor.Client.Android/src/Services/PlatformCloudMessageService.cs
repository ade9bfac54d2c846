/*
 * Connects the app to push notifications. RefreshRegistration fetches the Firebase Cloud Messaging
 * token on a background task, registers it with an Azure Notification Hub, and then reports it
 * through the TokenRefreshed event and an optional callback. CheckRequirements checks Google Play
 * Services and offers to install them when they are missing. DeliverMessage turns an incoming FCM
 * payload into a CloudMessage and raises MessageReceived. Both events are raised synchronously on
 * whichever thread calls the raising method, so subscribers that touch views must switch to the UI
 * thread themselves.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Gms.Common;
using Android.Gms.Extensions;
using Firebase.Messaging;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Plugin.Messenger;
using NLog;
using Selnotor.Client.Android.Model;
using Selnotor.DataModels;
using Selnotor.DataModels.Services;
using WindowsAzure.Messaging;
using Xamarin.Essentials;
using Application = Android.App.Application;

namespace Selnotor.Client.Android.Services
{
    public sealed class PlatformCloudMessageService : IPlatformCloudMessageService, IPlatformCloudMessenger
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private static readonly Object Locker = new Object();

        public event EventHandler<CloudMessage> MessageReceived;
        public event EventHandler<String> TokenRefreshed;

        private readonly IAppSettingsService appSettings;

        /// <summary>
        /// Replaced by a new hub on every registration, so only the latest one is kept.
        /// </summary>
        private NotificationHub hub;

        public PlatformCloudMessageService(IAppSettingsService appSettings)
        {
            this.appSettings = appSettings;
        }

        /// <summary>
        /// Returns at once and the token arrives later. On success the event and the callback get
        /// the token. On a failure or a cancellation both get null, so callers must treat null as
        /// no registration.
        /// </summary>
        public void RefreshRegistration(Action<String> completed)
        {
            Task.Run(async () =>
                {
                    var token = await FirebaseMessaging.Instance.GetToken();

                    // A token equal to the package name is still registered and reported; this
                    // check only adds a warning.
                    if ((String)token == Application.Context.ApplicationInfo.PackageName)
                    {
                        Logger.Warn("Application needs reinstall to have working notifications again.");
                    }

                    // Runs before the event and the callback, so an exception from the hub
                    // registration skips both and is handled in the continuation.
                    SendRegistrationToServer((String)token);

                    Logger.Info("Cloud Messaging Token Refreshed to {0}.", (String)token);
                    OnTokenRefreshed((String)token);
                    completed?.Invoke((String)token);
                })
                .ContinueWith(task =>
                {
                    // Faulted and canceled tasks both fall through to the null report below.
                    if (task.Status == TaskStatus.RanToCompletion) return;

                    Logger.Warn("Couldn't refresh Cloud Messaging Token.");
                    if (task.Exception != null)
                        Logger.Trace(task.Exception);
                    OnTokenRefreshed(null);
                    completed?.Invoke(null);
                });
        }

        public bool CheckRequirements()
        {

            try
            {
                // Any code other than Success, or an exception from this check, leads to the
                // install attempt and a false result.
                var resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Application.Context);

                if (resultCode == ConnectionResult.Success)
                    return true;
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    var error = GoogleApiAvailability.Instance.GetErrorString(resultCode);
                    Logger.Error("Error checking for Google Play APIs. " + error);
                }
                else
                    Logger.Error("Device not supported by Google Play APIs.");
            }
            catch (Exception ex)
            {
                Logger.Debug(ex, "Error detecting GoogleApis.");
            }

            // The install prompt needs an activity; with no top activity the method just returns
            // false.
            var top = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            if (top.Activity != null)
            {
                Logger.Info("Installing Google Play Services.");

                try
                {
                    // This call still returns false whatever the user does in the prompt; a later
                    // call shows whether Play Services became available.
                    GoogleApiAvailability.Instance.MakeGooglePlayServicesAvailable(top.Activity);
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex, "Error installing Google Play Services.");
                }
            }

            return false;
        }

        /// <summary>
        /// Only the notification type "Amendment" carries a title and body. It is compared ignoring
        /// case. Any other type is delivered with type Unknown.
        /// </summary>
        public void DeliverMessage(String from, FcmSelnotorData data)
        {
            var message = new CloudMessage
            {
                From = from,
                To = data.User,
                Ids = data.Ids,
                MessageType = CloudMessageType.Unknown
            };

            // NotificationType must not be null, because Equals is called on it.
            if (data.NotificationType.Equals("Amendment", StringComparison.OrdinalIgnoreCase))
            {
                message.MessageType = CloudMessageType.Amendment;
                message.Title = data.Title;
                message.Body = data.Body;
            }

            OnMessageReceived(message);
        }

        private void SendRegistrationToServer(String token)
        {
            hub = new NotificationHub("<notification-hub-name>", "<notification-hub-connection-string>", Application.Context);

            var registrationId = hub.Register(token).RegistrationId;

            Logger.Debug("Successful registration of ID " + registrationId);
        }

        private void OnMessageReceived(CloudMessage e)
        {
            MessageReceived?.Invoke(this, e);
        }

        private void OnTokenRefreshed(string e)
        {
            TokenRefreshed?.Invoke(this, e);
        }
    }
}
