// Stand-in for the phone that runs the app (no Android device here): its UI thread, the launcher
// that creates the app's Application and starts its main activity, the activity back stack with each
// activity's lifecycle, the camera and gallery that answer the app's picture intents, the Firebase
// push channel and the network switch. The app's data lives in the folder the phone is given.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using Com.Telerik.Widget.Calendar;
using Firebase.Messaging;
using Google.Android.Material.Navigation;
using MvvmCross.Platforms.Android.Views;
using Xamarin.Essentials;

namespace AndroidHost
{
    /// <summary>The phone's UI thread: actions run one by one on one thread, and awaits on it come back to it.</summary>
    public sealed class UiThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread thread;
        private int operations;
        private int running;

        public UiThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        /// <summary>Work is queued or running, or an async void method started on this thread has not finished.</summary>
        public bool Busy => queue.Count > 0 || running > 0;
        public int Operations => operations;
        public Action<Exception> Crashed { get; set; }

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref operations);
        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the action at once on the UI thread, else queues it.</summary>
        public void Run(Action action)
        {
            if (Thread.CurrentThread == thread) action();
            else queue.Add(action);
        }

        /// <summary>Runs the action on the UI thread and waits for it; its exception comes back to the caller.</summary>
        public void Invoke(Action action)
        {
            if (Thread.CurrentThread == thread)
            {
                action();
                return;
            }

            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            queue.Add(() =>
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            done.Task.GetAwaiter().GetResult();
        }

        private void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                Interlocked.Increment(ref running);
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Crashed?.Invoke(e);
                }
                finally
                {
                    Interlocked.Decrement(ref running);
                }
            }
        }
    }

    public sealed class Phone
    {
        private readonly List<Activity> stack = new List<Activity>();
        private (Activity Caller, Intent Intent, int RequestCode)? pick;

        /// <summary>The phone keeps the app's data in dataFolder; a backend root given replaces the one of the app's settings asset.</summary>
        public Phone(string dataFolder, string backendRoot = null)
        {
            Host.DataDirectory = Path.GetFullPath(dataFolder);
            Realms.RealmConfiguration.DefaultFolder = Directory.CreateDirectory(Path.Combine(Host.DataDirectory, "files")).FullName;
            Plugin.Settings.CrossSettings.DataFolder = Directory.CreateDirectory(Path.Combine(Host.DataDirectory, "shared_prefs")).FullName;
            if (backendRoot != null) Host.AppDirectory = Install(backendRoot);
            Host.UiThread = Ui.Run;
            Host.StartActivity = (context, intent, requestCode) => Ui.Post(_ => Start(context as Activity, intent, requestCode), null);
            Host.ActivityFinished = activity => Ui.Post(_ => Close(activity, true), null);
            Ui.Crashed = e =>
            {
                AndroidEnvironment.RaiseUnhandled(e);
                Console.Error.WriteLine("crash: " + e);
            };
        }

        public UiThread Ui { get; } = new UiThread();
        public Assembly App { get; private set; }
        public Activity Top => stack.LastOrDefault();
        public List<string> Opened { get; } = new List<string>();
        public Intent PictureRequest => pick?.Intent;

        public Dialog OpenDialog
        {
            get
            {
                lock (Host.Dialogs) return Host.Dialogs.LastOrDefault(d => d.IsShowing);
            }
        }

        /// <summary>The launcher's tap: the app's assembly is loaded, its Application created, then its main activity started.</summary>
        public void Launch(string appAssembly = "Selnotor.Client.Android")
        {
            App = Host.AppAssembly = Assembly.Load(appAssembly);
            var types = App.GetTypes();
            var application = types.Single(t => t.IsDefined(typeof(ApplicationAttribute)));
            var launcher = types.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            // NLog on a phone reads its configuration from the app's assets when the process starts.
            var logging = Path.Combine(Host.AppDirectory, "Assets", "nlog.config");
            if (File.Exists(logging)) NLog.LogManager.Configuration = new NLog.Config.XmlLoggingConfiguration(logging);
            Ui.Invoke(() => ((Application)Activator.CreateInstance(application)).OnCreate());
            Ui.Invoke(() => Start(null, new Intent(Application.Context, launcher).AddFlags(ActivityFlags.NewTask), -1));
            if (Top is MvxSplashScreenActivity splash) splash.Started.Wait(TimeSpan.FromMinutes(1));
            Settle();
        }

        /// <summary>Waits until the app has been idle (or waiting for the user) for half a second, at most half a minute.</summary>
        public void Settle()
        {
            var end = DateTime.UtcNow.AddSeconds(30);
            var quietSince = DateTime.UtcNow;
            while (DateTime.UtcNow < end && DateTime.UtcNow - quietSince < TimeSpan.FromSeconds(0.5))
            {
                Thread.Sleep(50);
                var waitsForUser = pick != null || OpenDialog is AlertDialog { Buttons.Count: > 0 };
                if (Ui.Busy || (Ui.Operations > 0 && !waitsForUser)) quietSince = DateTime.UtcNow;
            }
        }

        /// <summary>The view with the given id name (else content description, as a preference's key): in the open dialog first, then in the top activity.</summary>
        public View Find(string idName)
        {
            var id = Resources.App.GetIdentifier(idName, "id", null);
            var view = Views((OpenDialog as AlertDialog)?.View).Concat(Views(Top?.ContentView)).FirstOrDefault(v => id != 0 ? v.Id == id : v.ContentDescription == idName);
            return view ?? throw new ArgumentException("No view " + idName + " on the screen");
        }

        public void Back()
        {
            var dialog = OpenDialog;
            if (dialog != null)
            {
                if (dialog.Cancelable) dialog.Cancel();
            }
            else if (pick != null)
            {
                Picture(null);
            }
            else
            {
                Top?.OnBackPressed();
            }
        }

        /// <summary>A tap on an item of the top activity's options menu, else of its navigation drawer (which opens for it).</summary>
        public void Menu(string idName)
        {
            var id = Resources.App.GetIdentifier(idName, "id", null);
            var item = Top?.OptionsMenu?.FindItem(id);
            if (item != null && item.IsVisible)
            {
                Top.PerformOptionsItemSelected(item);
                return;
            }

            var drawer = Views(Top?.ContentView).OfType<NavigationView>().FirstOrDefault(n => n.Menu.FindItem(id)?.IsVisible == true)
                ?? throw new ArgumentException("No menu item " + idName + " on the screen");
            Views(Top.ContentView).OfType<DrawerLayout>().FirstOrDefault()?.OpenDrawer(GravityCompat.Start);
            drawer.PerformItemSelected(id);
        }

        /// <summary>A tap on the button of the open dialog that bears the given text.</summary>
        public void Answer(string button)
        {
            var dialog = OpenDialog as AlertDialog ?? throw new InvalidOperationException("No dialog open");
            var which = dialog.Buttons.FirstOrDefault(b => string.Equals(b.Value, button, StringComparison.OrdinalIgnoreCase));
            if (which.Value == null) throw new ArgumentException("The dialog has no button " + button);
            dialog.PerformButtonClick(which.Key);
        }

        /// <summary>Sets the open date or time picker and confirms it; without a picker a date is tapped on the screen's calendar.</summary>
        public void Pick(DateTime value, bool time)
        {
            switch (OpenDialog)
            {
                case DatePickerDialog date when !time:
                    date.UpdateDate(value.Year, value.Month - 1, value.Day);
                    date.PerformButtonClick(DialogButtonType.Positive);
                    break;
                case TimePickerDialog clock when time:
                    clock.UpdateTime(value.Hour, value.Minute);
                    clock.PerformButtonClick(DialogButtonType.Positive);
                    break;
                case null when !time && Views(Top?.ContentView).OfType<RadCalendarView>().FirstOrDefault() is { } calendar:
                    calendar.SelectDate(new DateTimeOffset(value.Date, TimeSpan.Zero).ToUnixTimeMilliseconds());
                    break;
                default:
                    throw new InvalidOperationException("No " + (time ? "time" : "date") + " picker or calendar open");
            }
        }

        /// <summary>The camera or gallery hands the picture at path back to the activity that asked (none: cancelled).</summary>
        public void Picture(string path)
        {
            var (caller, intent, requestCode) = pick ?? throw new InvalidOperationException("The app asks for no picture");
            pick = null;
            var data = (Intent)null;
            if (path != null && intent.Action == MediaStore.ActionImageCapture)
                File.Copy(path, FileProvider.GetPath((Android.Net.Uri)intent.Extras[MediaStore.ExtraOutput]), true);
            else if (path != null)
                data = new Intent { Data = Android.Net.Uri.FromFile(new Java.IO.File(Path.GetFullPath(path))) };
            caller.PerformStart();
            caller.PerformActivityResult(requestCode, path == null ? Result.Canceled : Result.Ok, data);
            caller.PerformResume();
        }

        /// <summary>A Firebase message arrives at the app's messaging service, on a worker thread.</summary>
        public void Push(IDictionary<string, string> data)
        {
            var type = App.GetTypes().Single(t => t.IsSubclassOf(typeof(FirebaseMessagingService)));
            var service = (FirebaseMessagingService)Activator.CreateInstance(type);
            Task.Run(() =>
            {
                service.OnCreate();
                service.OnMessageReceived(new RemoteMessage("push", data));
            }).Wait();
        }

        /// <summary>A tap on a notification sends its intent; one that cancels itself goes away.</summary>
        public void Notification(int id)
        {
            Notification notification;
            lock (Host.Notifications)
            {
                if (!Host.Notifications.TryGetValue(id, out notification)) throw new ArgumentException("No notification " + id);
                if (notification.AutoCancel) Host.Notifications.Remove(id);
            }

            notification.ContentIntent?.Send();
        }

        public void Network(bool on) => Ui.Invoke(() => Connectivity.SetNetworkAccess(on ? NetworkAccess.Internet : NetworkAccess.None));

        /// <summary>Starts the intent's activity on top of the back stack; intents without one go to the phone's apps.</summary>
        private void Start(Activity caller, Intent intent, int requestCode)
        {
            if (intent.Component == null)
            {
                if (intent.Action == Intent.ActionView) Opened.Add(FileProvider.GetPath(intent.Data));
                else if (intent.Action == MediaStore.ActionImageCapture || intent.Action == Intent.ActionGetContent) Cover(caller, intent, requestCode);
                else Console.Error.WriteLine("No app on the phone handles " + intent);
                return;
            }

            var type = intent.Component.Type;
            var previous = Top;
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            activity.IsTaskRoot = stack.Count == 0;
            if (previous?.State == ActivityState.Resumed) previous.PerformPause();
            stack.Add(activity);
            activity.PerformCreate(null);
            if (!activity.IsFinishing) activity.PerformStart();
            if (!activity.IsFinishing) activity.PerformResume();
            if (previous == null || activity.IsFinishing || !stack.Contains(previous)) return;
            previous.PerformStop();
            if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) Close(previous, false);
        }

        /// <summary>The camera or gallery covers the asking activity until it answers.</summary>
        private void Cover(Activity caller, Intent intent, int requestCode)
        {
            pick = (caller, intent, requestCode);
            caller.PerformPause();
            caller.PerformStop();
        }

        /// <summary>Destroys a finished activity; when it was on top, the one below comes back.</summary>
        private void Close(Activity activity, bool resumeNext)
        {
            if (!stack.Contains(activity)) return;
            var wasTop = activity == Top;
            if (activity.State == ActivityState.Resumed) activity.PerformPause();
            stack.Remove(activity);
            var next = Top;
            if (wasTop && resumeNext && next != null && !next.IsFinishing)
            {
                if (next.State == ActivityState.Stopped) next.PerformStart();
                next.PerformResume();
            }

            if (activity.State == ActivityState.Started || activity.State == ActivityState.Paused) activity.PerformStop();
            activity.PerformDestroy();
        }

        /// <summary>Installs a copy of the app (Resources, Assets, Properties) whose settings asset names the given backend root.</summary>
        private static string Install(string backendRoot)
        {
            var app = Path.Combine(Host.DataDirectory, "app");
            foreach (var file in new[] { "Resources", "Assets", "Properties" }.SelectMany(d => Directory.GetFiles(Path.Combine(Host.AppDirectory, d), "*", SearchOption.AllDirectories)))
            {
                var copy = Path.Combine(app, Path.GetRelativePath(Host.AppDirectory, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy, true);
            }

            var config = Path.Combine(app, "Assets", "AppSettings.config");
            var xml = XDocument.Load(config);
            xml.Descendants("add").Single(a => (string)a.Attribute("key") == "WebBackendRoot").SetAttributeValue("value", backendRoot);
            xml.Save(config);
            return app;
        }

        /// <summary>A view and all views inside it.</summary>
        public static IEnumerable<View> Views(View view)
        {
            if (view == null) yield break;
            yield return view;
            if (view is ViewGroup group)
                foreach (var child in group.Children.ToList().SelectMany(Views))
                    yield return child;
        }
    }
}
