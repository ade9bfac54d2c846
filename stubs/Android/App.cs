// Stand-in for Mono.Android's Android.App and Android.App.Job: the application, activities driven by
// the host through their Perform* calls, dialogs and notifications kept for the host to show,
// services, and the job scheduler running the scheduled JobService.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App.Job;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }
        public string Label { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public bool NoHistory { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Label { get; set; }
        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
        }

        public string[] Categories { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }

    public class Application : ContextWrapper
    {
        public Application() => Context = this;

        public Application(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) => Context = this;

        public static Context Context { get; private set; }

        public virtual void OnCreate()
        {
        }
    }

    public enum ActivityState
    {
        Initialized,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed
    }

    /// <summary>
    /// An activity. The host creates it (from an intent), sets its Intent and drives its life through the
    /// Perform* calls, as the phone does; its content view and options menu are what the host shows.
    /// </summary>
    public class Activity : ContextWrapper
    {
        private LayoutInflater layoutInflater;

        public Activity()
        {
        }

        public Activity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public Intent Intent { get; set; }
        private string title;

        /// <summary>The activity's title; an action bar shows it too.</summary>
        public string Title
        {
            get => title;
            set
            {
                title = value;
                OnTitleChanged(value);
            }
        }

        public Window Window { get; } = new Window();
        public View CurrentFocus { get; internal set; }
        public bool IsFinishing { get; private set; }
        public bool IsTaskRoot { get; set; } = true;
        public ActivityState State { get; private set; }
        public View ContentView { get; private set; }
        public IMenu OptionsMenu { get; private set; }
        public virtual LayoutInflater LayoutInflater => layoutInflater ??= new LayoutInflater(this);
        public MenuInflater MenuInflater => new MenuInflater(this);

        public void SetTitle(int titleId) => Title = GetString(titleId);

        public virtual void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));

        public virtual void SetContentView(View view) => ContentView = view;

        public View FindViewById(int id) => ContentView?.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public void RunOnUiThread(Action action) => Host.UiThread(action);

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            if (Host.StartActivity == null) throw new InvalidOperationException("No host to start " + intent);
            Host.StartActivity(this, intent, requestCode);
        }

        /// <summary>The phone grants what is asked and reports it back.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // Every permission asked for is removed from the denied set and reported as granted;
            // real Android asks the user, who may deny some.
            lock (Host.DeniedPermissions) Host.DeniedPermissions.ExceptWith(permissions);
            RunOnUiThread(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));
        }

        public virtual void Finish()
        {
            // This stub only flags the activity and tells the host; on Android, finishing also
            // makes the system pause, stop and destroy the activity, whereas here the host must
            // call the Perform* steps.
            IsFinishing = true;
            Host.ActivityFinished?.Invoke(this);
        }

        public void InvalidateOptionsMenu()
        {
            if (State == ActivityState.Resumed) PerformCreateOptionsMenu();
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        /// <summary>Back: finishes the activity (fragment activities first pop their back stack).</summary>
        public virtual void OnBackPressed() => Finish();

        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
            State = ActivityState.Created;
        }

        public void PerformStart()
        {
            OnStart();
            State = ActivityState.Started;
        }

        /// <summary>Resumes the activity; its options menu is made on the first resume.</summary>
        public void PerformResume()
        {
            OnResume();
            State = ActivityState.Resumed;
            if (OptionsMenu == null) PerformCreateOptionsMenu();
        }

        public void PerformPause()
        {
            OnPause();
            State = ActivityState.Paused;
        }

        public void PerformStop()
        {
            OnStop();
            State = ActivityState.Stopped;
        }

        public void PerformDestroy()
        {
            OnDestroy();
            State = ActivityState.Destroyed;
        }

        public void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        public void PerformCreateOptionsMenu()
        {
            var menu = new Menu();
            // The return values of both calls are ignored, so the menu is always kept; on Android,
            // false from OnCreateOptionsMenu or OnPrepareOptionsMenu keeps the menu from being
            // shown.
            OnCreateOptionsMenu(menu);
            OnPrepareOptionsMenu(menu);
            OptionsMenu = menu;
        }

        public bool PerformOptionsItemSelected(IMenuItem item) => OnOptionsItemSelected(item) || DispatchOptionsItemSelected(item);

        internal virtual bool DispatchOptionsItemSelected(IMenuItem item) => false;

        internal virtual void OnTitleChanged(string newTitle)
        {
        }
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3
    }

    /// <summary>A dialog; while showing it is in Host.Dialogs.</summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        public Dialog(Context context, int themeResId = 0) => Context = context;

        public Context Context { get; }
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;

        public event EventHandler CancelEvent;
        public event EventHandler DismissEvent;

        public void SetCancelable(bool flag) => Cancelable = flag;

        public virtual void Show()
        {
            if (IsShowing) return;
            IsShowing = true;
            Host.Add(Host.Dialogs, this);
            OnAttachedToWindow();
        }

        public void Hide()
        {
            IsShowing = false;
            lock (Host.Dialogs) Host.Dialogs.Remove(this);
        }

        public void Dismiss()
        {
            if (!IsShowing) return;
            Hide();
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Cancel()
        {
            if (IsShowing) CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        /// <summary>
        /// Always gives null in this stub; Android's Dialog looks the id up in the dialog's window.
        /// </summary>
        public virtual View FindViewById(int id) => null;

        public virtual void OnAttachedToWindow()
        {
        }
    }

    public class AlertDialog : Dialog
    {
        private readonly Dictionary<DialogButtonType, (string Text, Action<int> Click)> buttons = new Dictionary<DialogButtonType, (string, Action<int>)>();

        public AlertDialog(Context context, int themeResId = 0) : base(context, themeResId)
        {
        }

        public string Title { get; set; }
        public string Message { get; private set; }
        public View View { get; private set; }
        public IReadOnlyDictionary<DialogButtonType, string> Buttons => buttons.ToDictionary(b => b.Key, b => b.Value.Text);

        public void SetMessage(string message) => Message = message;

        public void SetButton(DialogButtonType which, string text, Action<int> click) => buttons[which] = (text, click);

        public override View FindViewById(int id) => View?.FindViewById(id);

        /// <summary>A tap on one of the dialog's buttons: its handler runs and the dialog closes.</summary>
        public void PerformButtonClick(DialogButtonType which)
        {
            OnButton((int)which);
            Dismiss();
        }

        protected virtual void OnButton(int which)
        {
            if (buttons.TryGetValue((DialogButtonType)which, out var button)) button.Click?.Invoke(which);
        }

        /// <summary>Collects the dialog's parts; Create copies what was set so far into a new dialog.</summary>
        public class Builder : Java.Lang.Object
        {
            private readonly Context context;
            private readonly int theme;
            private readonly List<Action<AlertDialog>> parts = new List<Action<AlertDialog>>();

            public Builder(Context context, int themeResId = 0)
            {
                this.context = context;
                theme = themeResId;
            }

            public Builder SetTitle(string title) => Add(d => d.Title = title);
            public Builder SetTitle(int titleId) => SetTitle(context.GetString(titleId));
            public Builder SetMessage(string message) => Add(d => d.Message = message);
            /// <summary>
            /// The icon is ignored in this stub, while Android's builder sets it on the dialog.
            /// </summary>
            public Builder SetIcon(int iconId) => this;
            public Builder SetIconAttribute(int attrId) => this;
            public Builder SetView(View view) => Add(d => d.View = view);
            public Builder SetCancelable(bool cancelable) => Add(d => d.SetCancelable(cancelable));

            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Positive, textId, handler);
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Negative, textId, handler);
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Neutral, textId, handler);
            public Builder SetPositiveButton(int textId, IDialogInterfaceOnClickListener listener) => Button(DialogButtonType.Positive, textId, listener);
            public Builder SetNegativeButton(int textId, IDialogInterfaceOnClickListener listener) => Button(DialogButtonType.Negative, textId, listener);

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context, theme);
                foreach (var part in parts) part(dialog);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }

            private Builder Button(DialogButtonType which, int textId, EventHandler<DialogClickEventArgs> handler) =>
                Add(d => d.SetButton(which, context.GetString(textId), w => handler?.Invoke(d, new DialogClickEventArgs(w))));

            private Builder Button(DialogButtonType which, int textId, IDialogInterfaceOnClickListener listener) =>
                Add(d => d.SetButton(which, context.GetString(textId), w => listener?.OnClick(d, w)));

            private Builder Add(Action<AlertDialog> part)
            {
                parts.Add(part);
                return this;
            }
        }
    }

    /// <summary>A date picker: the host sets the date (UpdateDate) and taps a button; months count from 0.</summary>
    public class DatePickerDialog : AlertDialog
    {
        private readonly IOnDateSetListener listener;

        public DatePickerDialog(Context context, int themeResId, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context, themeResId)
        {
            this.listener = listener;
            DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(year, month, dayOfMonth);
            SetButton(DialogButtonType.Positive, "OK", null);
            SetButton(DialogButtonType.Negative, "Cancel", null);
        }

        public DatePicker DatePicker { get; }

        public void UpdateDate(int year, int month, int dayOfMonth) => DatePicker.UpdateDate(year, month, dayOfMonth);

        protected override void OnButton(int which)
        {
            if (which == (int)DialogButtonType.Positive) listener?.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth);
            else Cancel();
        }

        public interface IOnDateSetListener
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }
    }

    /// <summary>A time picker: the host sets the time (UpdateTime) and taps a button.</summary>
    public class TimePickerDialog : AlertDialog, IDialogInterfaceOnClickListener
    {
        private readonly EventHandler<TimeSetEventArgs> callBack;

        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView)
            : this(context, 0, callBack, hourOfDay, minute, is24HourView)
        {
        }

        public TimePickerDialog(Context context, int themeResId, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context, themeResId)
        {
            this.callBack = callBack;
            TimePicker = new TimePicker(context) { Hour = hourOfDay, Minute = minute };
            SetButton(DialogButtonType.Positive, "OK", null);
            SetButton(DialogButtonType.Negative, "Cancel", null);
        }

        public TimePicker TimePicker { get; }

        public virtual void UpdateTime(int hourOfDay, int minuteOfHour)
        {
            TimePicker.Hour = hourOfDay;
            TimePicker.Minute = minuteOfHour;
        }

        public virtual void OnClick(IDialogInterface dialog, int which)
        {
            if (which == (int)DialogButtonType.Positive) callBack?.Invoke(this, new TimeSetEventArgs(TimePicker.Hour, TimePicker.Minute));
            else Cancel();
        }

        protected override void OnButton(int which) => OnClick(this, which);

        public sealed class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute)
            {
                HourOfDay = hourOfDay;
                Minute = minute;
            }

            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context, int themeResId = 0) : base(context, themeResId)
        {
        }

        public bool Indeterminate { get; set; }
        public int Max { get; set; }
        public int Progress { get; set; }
    }

    public sealed class Notification : Java.Lang.Object
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public bool AutoCancel { get; set; }
        public PendingIntent ContentIntent { get; set; }
    }

    public enum NotificationImportance
    {
        Default = 3
    }

    public enum NotificationVisibility
    {
        Public = 1
    }

    public sealed class NotificationChannel : Java.Lang.Object
    {
        /// <summary>
        /// The importance is dropped in this stub, while Android's channel keeps it.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationVisibility LockscreenVisibility { get; set; }

        public void EnableVibration(bool vibration)
        {
        }
    }

    public sealed class NotificationManager : Java.Lang.Object
    {
        private readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();

        public NotificationChannel GetNotificationChannel(string id) => channels.TryGetValue(id, out var channel) ? channel : null;
        public void CreateNotificationChannel(NotificationChannel channel) => channels[channel.Id] = channel;
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 1073741824,
        UpdateCurrent = 134217728
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(Context context, Intent intent, PendingIntentFlags flags)
        {
            Context = context;
            Intent = intent;
            Flags = flags;
        }

        public Context Context { get; }
        public Intent Intent { get; }
        public PendingIntentFlags Flags { get; }

        /// <summary>
        /// The request code is ignored, so pending intents are told apart only by the objects
        /// passed; Android uses the request code to tell pending intents apart.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent, flags);

        /// <summary>Starts the intent's activity (a tap on the notification).</summary>
        public void Send() => Context.StartActivity(Intent.AddFlags(ActivityFlags.NewTask));
    }

    public sealed class DownloadManager : Java.Lang.Object
    {
        public long AddCompletedDownload(string title, string description, bool isMediaScannerScannable, string mimeType, string path, long length, bool showNotification)
        {
            lock (Host.Downloads)
            {
                // The returned id is just the number of paths listed so far, and all arguments
                // except the path are ignored.
                Host.Downloads.Add(path);
                return Host.Downloads.Count;
            }
        }
    }

    public sealed class ActivityManager : Java.Lang.Object
    {
        internal static readonly List<ComponentName> Running = new List<ComponentName>();

        public IList<RunningServiceInfo> GetRunningServices(int maxNum)
        {
            // Lists only intent services whose OnStartCommand is still running.
            lock (Running) return Running.Take(maxNum).Select(c => new RunningServiceInfo { Service = c }).ToList();
        }

        public sealed class RunningServiceInfo : Java.Lang.Object
        {
            public ComponentName Service { get; set; }
        }
    }

    public enum StartCommandResult
    {
        NotSticky = 2
    }

    public abstract class Service : ContextWrapper
    {
        protected Service()
        {
        }

        protected Service(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public virtual void OnCreate()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, int flags, int startId) => StartCommandResult.NotSticky;
    }

    /// <summary>Handles each intent on a worker thread, then stops.</summary>
    public abstract class IntentService : Service
    {
        protected IntentService(string name) => Name = name;

        public string Name { get; }

        public override StartCommandResult OnStartCommand(Intent intent, int flags, int startId)
        {
            var component = intent.Component ?? new ComponentName(this, GetType());
            lock (ActivityManager.Running) ActivityManager.Running.Add(component);
            try
            {
                // OnHandleIntent runs on the calling thread before OnStartCommand returns, unlike
                // Android's IntentService, which queues the intent on its own worker thread.
                OnHandleIntent(intent);
            }
            finally
            {
                lock (ActivityManager.Running) ActivityManager.Running.Remove(component);
                OnDestroy();
            }

            return StartCommandResult.NotSticky;
        }

        protected abstract void OnHandleIntent(Intent intent);
    }
}

namespace Android.App.Job
{
    public enum NetworkType
    {
        None = 0,
        Any = 1
    }

    public sealed class JobParameters : Java.Lang.Object
    {
        internal JobParameters(int jobId) => JobId = jobId;

        public int JobId { get; }
    }

    public abstract class JobService : Service
    {
        public abstract bool OnStartJob(JobParameters @params);

        public abstract bool OnStopJob(JobParameters @params);

        /// <summary>
        /// Empty in this stub; on Android this tells the scheduler the job is done and may
        /// reschedule it.
        /// </summary>
        public void JobFinished(JobParameters @params, bool wantsReschedule)
        {
        }
    }

    public sealed class JobInfo : Java.Lang.Object
    {
        private JobInfo(Builder builder)
        {
            Id = builder.Id;
            Service = builder.Service;
            NetworkType = builder.Network;
        }

        public int Id { get; }
        public ComponentName Service { get; }
        public NetworkType NetworkType { get; }

        /// <summary>Runs the job: its JobService is created and started.</summary>
        internal void Start()
        {
            var service = (JobService)Activator.CreateInstance(Service.Type);
            service.OnCreate();
            // The return value of OnStartJob is dropped, and OnStopJob is never called in this
            // stub.
            service.OnStartJob(new JobParameters(Id));
        }

        public sealed class Builder : Java.Lang.Object
        {
            public Builder(int jobId, ComponentName jobService)
            {
                Id = jobId;
                Service = jobService;
            }

            internal int Id { get; }
            internal ComponentName Service { get; }
            internal NetworkType Network { get; private set; }

            /// <summary>
            /// Persistence is ignored here, as is SetImportantWhileForeground below.
            /// </summary>
            public Builder SetPersisted(bool persisted) => this;
            public Builder SetRequiredNetworkType(NetworkType networkType) { Network = networkType; return this; }
            public Builder SetImportantWhileForeground(bool important) => this;
            public JobInfo Build() => new JobInfo(this);
        }
    }

    /// <summary>Keeps one pending job per id (a new one replaces the old) and runs each on the thread pool.</summary>
    public sealed class JobScheduler : Java.Lang.Object
    {
        public const int ResultSuccess = 1;
        private readonly Dictionary<int, JobInfo> pending = new Dictionary<int, JobInfo>();

        internal JobScheduler(Context context)
        {
        }

        public IList<JobInfo> AllPendingJobs
        {
            get
            {
                lock (pending) return pending.Values.ToList();
            }
        }

        public int Schedule(JobInfo job)
        {
            lock (pending) pending[job.Id] = job;
            // The job starts at once on the thread pool whatever network type it needs, and it
            // stays in the pending list after it runs; Android waits for the job's constraints to
            // be met.
            Task.Run(job.Start);
            return ResultSuccess;
        }
    }
}
