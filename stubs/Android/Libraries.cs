// Stand-in for the other Android libraries the app calls: Google Material (navigation view, text
// fields, buttons), the Telerik calendar, Firebase messaging, Google Play services, Azure
// notification hubs, Clans.Fab, the platform parts of Xamarin.Essentials and Microsoft.AppCenter.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Google.Android.Material.Navigation
{
    /// <summary>The drawer's navigation: its menu (app:menu) and header (app:headerLayout) come from the layout.</summary>
    public class NavigationView : FrameLayout
    {
        public NavigationView(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
            if (attrs == null) return;
            var menu = context.Resources.ResolveId(attrs.GetAttributeValue(null, "menu"));
            if (menu != 0) new MenuInflater(context).Inflate(menu, Menu);
            var header = context.Resources.ResolveId(attrs.GetAttributeValue(null, "headerLayout"));
            if (header != 0) LayoutInflater.From(context).Inflate(header, this, true);
        }

        public IMenu Menu { get; } = new global::Android.Views.Menu();

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        /// <summary>A tap on a menu item of the drawer.</summary>
        public bool PerformItemSelected(int itemId)
        {
            var item = Menu.FindItem(itemId);
            if (item == null || !item.IsVisible) return false;
            var args = new NavigationItemSelectedEventArgs(false, item);
            NavigationItemSelected?.Invoke(this, args);
            return args.Handled;
        }

        public sealed class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem)
            {
                Handled = handled;
                MenuItem = menuItem;
            }

            public bool Handled { get; set; }
            public IMenuItem MenuItem { get; }
        }
    }
}

namespace Google.Android.Material.TextField
{
    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }

        public string Error { get; set; }
    }

    public class TextInputEditText : EditText
    {
        public TextInputEditText(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    [Register("com/google/android/material/floatingactionbutton/FloatingActionButton")]
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }
    }
}

namespace Clans.Fab
{
    [Register("com/github/clans/fab/FloatingActionMenu")]
    public class FloatingActionMenu : ViewGroup
    {
        public FloatingActionMenu(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }

        public bool IsOpened { get; private set; }
        public void Open(bool animate) => IsOpened = true;
        public void Close(bool animate) => IsOpened = false;
        public void Toggle(bool animate) => IsOpened = !IsOpened;

        /// <summary>A tap on the menu button opens or closes the menu.</summary>
        public override bool PerformClick()
        {
            Toggle(false);
            return base.PerformClick();
        }
    }

    [Register("com/github/clans/fab/FloatingActionButton")]
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }
    }
}

namespace Com.Telerik.Android.Common
{
    public interface IFunction
    {
        Java.Lang.Object Apply(Java.Lang.Object p0);
    }

    public interface IProcedure
    {
        void Apply(Java.Lang.Object p0);
    }
}

namespace Com.Telerik.Widget.Calendar
{
    public enum CalendarDisplayMode
    {
        Month,
        Week,
        Year
    }

    public enum CalendarSelectionMode
    {
        None,
        Single,
        Multiple,
        Range
    }

    public enum WeekNumbersDisplayMode
    {
        None,
        Inline,
        Block
    }

    public enum ScrollMode
    {
        Free,
        Sticky,
        Plain
    }

    public enum CalendarCellType
    {
        Date,
        DayName,
        WeekNumber,
        Title
    }

    /// <summary>One cell the calendar shows: a date of the displayed period in UTC milliseconds.</summary>
    public sealed class CalendarCell : Java.Lang.Object
    {
        internal CalendarCell(CalendarCellType type, long date, bool isWeekend)
        {
            CellType = type;
            Date = date;
            IsWeekend = isWeekend;
        }

        public CalendarCellType CellType { get; }
        public long Date { get; }
        public bool IsWeekend { get; }
        public int BackgroundColor { get; private set; }
        public int TextColor { get; private set; }

        /// <summary>
        /// The pressed colour is dropped, so a cell keeps only its normal colour.
        /// </summary>
        public void SetBackgroundColor(int color, int pressedColor) => BackgroundColor = color;
        /// <summary>
        /// The pressed text colour is dropped here as well.
        /// </summary>
        public void SetTextColor(int color, int pressedColor) => TextColor = color;
    }

    public sealed class CalendarDayCellFilter : Java.Lang.Object
    {
        public bool? IsToday { get; set; }
        public bool? IsSelected { get; set; }
        public CalendarCellType? CellType { get; set; }
    }

    public sealed class CalendarDayCellStyle : Java.Lang.Object
    {
        public CalendarDayCellFilter Filter { get; set; }
        public Integer TextColor { get; set; }
        public Integer BorderColor { get; set; }
        public Integer BackgroundColor { get; set; }
        public Float BorderWidth { get; set; }
    }

    public sealed class CalendarMonthCellFilter : Java.Lang.Object
    {
        public bool? TextIsMonthName { get; set; }
    }

    public sealed class CalendarMonthCellStyle : Java.Lang.Object
    {
        public CalendarMonthCellFilter Filter { get; set; }
        public Integer TextColor { get; set; }
    }

    /// <summary>
    /// The calendar: a displayed date, a display mode and selected dates (UTC milliseconds); changes
    /// made by the user (SelectDate, ShowDate) raise its events; Cells are the displayed period's dates
    /// after the customization rule.
    /// </summary>
    public class RadCalendarView : FrameLayout
    {
        public RadCalendarView(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }

        public IList<Long> SelectedDates { get; } = new List<Long>();
        public long DisplayDate { get; set; } = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        public long MinDate { get; set; }
        public long MaxDate { get; set; }
        public CalendarDisplayMode DisplayMode { get; private set; } = CalendarDisplayMode.Month;
        public CalendarSelectionMode SelectionMode { get; set; }
        public Events.EventsDisplayMode EventsDisplayMode { get; set; }
        public WeekNumbersDisplayMode WeekNumbersDisplayMode { get; set; }
        public ScrollMode ScrollMode { get; set; }
        public bool ShowTitle { get; set; } = true;
        public Events.EventAdapter EventAdapter { get; } = new Events.EventAdapter();
        public Com.Telerik.Android.Common.IProcedure CustomizationRule { get; set; }
        /// <summary>
        /// The added styles are only stored; Cells does not apply them, unlike the real calendar,
        /// which draws with them.
        /// </summary>
        public IList<CalendarDayCellStyle> DayCellStyles { get; } = new List<CalendarDayCellStyle>();
        public IList<CalendarMonthCellStyle> MonthCellStyles { get; } = new List<CalendarMonthCellStyle>();

        public event EventHandler<DisplayDateChangedEventArgs> DisplayDateChanged;
        public event EventHandler<SelectedDatesChangedEventArgs> SelectedDatesChanged;
        public event EventHandler<DisplayModeChangedEventArgs> DisplayModeChanged;

        public void AddDayCellStyle(CalendarDayCellStyle style) => DayCellStyles.Add(style);
        public void AddMonthCellStyle(CalendarMonthCellStyle style) => MonthCellStyles.Add(style);

        /// <summary>
        /// The animate flag is ignored, and the change is made at once.
        /// </summary>
        public void ChangeDisplayMode(CalendarDisplayMode mode, bool animate)
        {
            var old = DisplayMode;
            DisplayMode = mode;
            if (old != mode) DisplayModeChanged?.Invoke(this, new DisplayModeChangedEventArgs(old, mode));
        }

        /// <summary>The user taps a date: it becomes the single selected date.</summary>
        public void SelectDate(long date)
        {
            SelectedDates.Clear();
            SelectedDates.Add(new Long(date));
            SelectedDatesChanged?.Invoke(this, new SelectedDatesChangedEventArgs(new SelectionContext(new List<Long> { new Long(date) })));
        }

        /// <summary>The user scrolls to another date.</summary>
        public void ShowDate(long date)
        {
            var old = DisplayDate;
            DisplayDate = date;
            DisplayDateChanged?.Invoke(this, new DisplayDateChangedEventArgs(old, date));
        }

        /// <summary>The dates of the displayed week or month, each passed through the customization rule.</summary>
        public IList<CalendarCell> Cells
        {
            get
            {
                var shown = DateTimeOffset.FromUnixTimeMilliseconds(DisplayDate).UtcDateTime.Date;
                var first = DisplayMode == CalendarDisplayMode.Week ? shown.AddDays(-(((int)shown.DayOfWeek + 6) % 7)) : new DateTime(shown.Year, shown.Month, 1);
                var days = DisplayMode == CalendarDisplayMode.Week ? 7 : DateTime.DaysInMonth(first.Year, first.Month);
                return Enumerable.Range(0, days).Select(i => first.AddDays(i)).Select(day =>
                {
                    var cell = new CalendarCell(CalendarCellType.Date, new DateTimeOffset(day, TimeSpan.Zero).ToUnixTimeMilliseconds(), day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday);
                    CustomizationRule?.Apply(cell);
                    return cell;
                }).ToList();
            }
        }

        public sealed class DisplayDateChangedEventArgs : EventArgs
        {
            public DisplayDateChangedEventArgs(long p0, long p1)
            {
                P0 = p0;
                P1 = p1;
            }

            public long P0 { get; }
            public long P1 { get; }
        }

        public sealed class DisplayModeChangedEventArgs : EventArgs
        {
            public DisplayModeChangedEventArgs(CalendarDisplayMode p0, CalendarDisplayMode p1)
            {
                P0 = p0;
                P1 = p1;
            }

            public CalendarDisplayMode P0 { get; }
            public CalendarDisplayMode P1 { get; }
        }

        public sealed class SelectedDatesChangedEventArgs : EventArgs
        {
            public SelectedDatesChangedEventArgs(SelectionContext p0) => P0 = p0;
            public SelectionContext P0 { get; }
        }

        public sealed class SelectionContext : Java.Lang.Object
        {
            private readonly IList<Long> added;
            public SelectionContext(IList<Long> added) => this.added = added;
            public IList<Long> DatesAdded() => added;
        }
    }
}

namespace Com.Telerik.Widget.Calendar.Events
{
    public enum EventsDisplayMode
    {
        Normal,
        Popup,
        Inline
    }

    public enum EventRenderMode
    {
        Shape,
        Title,
        ShapeAndTitle
    }

    public class Event : Java.Lang.Object
    {
        public Event(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Event(string title, long startDate, long endDate)
        {
            Title = title;
            StartDate = startDate;
            EndDate = endDate;
        }

        public string Title { get; }
        public long StartDate { get; }
        public long EndDate { get; }
        public bool AllDay { get; set; }
        public int EventColor { get; set; }
    }

    public sealed class EventRenderer : Java.Lang.Object
    {
        public EventRenderMode EventRenderMode { get; set; }
    }

    public sealed class EventAdapter : Java.Lang.Object
    {
        public IList<Event> Events { get; set; }
        public EventRenderer Renderer { get; } = new EventRenderer();
    }
}

namespace Android.Gms.Tasks
{
    /// <summary>A Play services task with its result.</summary>
    public sealed class Task : Java.Lang.Object
    {
        internal Task(System.Threading.Tasks.Task<Java.Lang.Object> inner) => Inner = inner;
        internal System.Threading.Tasks.Task<Java.Lang.Object> Inner { get; }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task) => task.Inner.GetAwaiter();
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    /// <summary>The phone has Play services unless the host says otherwise.</summary>
    public sealed class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        public static bool Available { get; set; } = true;

        public int IsGooglePlayServicesAvailable(Context context) => Available ? ConnectionResult.Success : ConnectionResult.ServiceMissing;
        /// <summary>
        /// With only two codes in this stub, only ServiceMissing counts as resolvable; Play
        /// services also treats version-update and disabled codes as resolvable.
        /// </summary>
        public bool IsUserResolvableError(int errorCode) => errorCode == ConnectionResult.ServiceMissing;
        /// <summary>
        /// Every code other than Success gives "SERVICE_MISSING" here, where Play services names
        /// each code separately.
        /// </summary>
        public string GetErrorString(int errorCode) => errorCode == ConnectionResult.Success ? "SUCCESS" : "SERVICE_MISSING";
        /// <summary>
        /// Completes at once with a null result and shows no dialog, while Play services prompts
        /// the user to install or update.
        /// </summary>
        public Android.Gms.Tasks.Task MakeGooglePlayServicesAvailable(Activity activity) =>
            new Android.Gms.Tasks.Task(System.Threading.Tasks.Task.FromResult<Java.Lang.Object>(null));
    }
}

namespace Firebase.Messaging
{
    /// <summary>The messaging token of this install, kept in the app's data folder.</summary>
    public sealed class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        /// <summary>
        /// No server is contacted. The first call writes a random token, and later calls read it
        /// back, so the token changes only when the data folder is new.
        /// </summary>
        public Android.Gms.Tasks.Task GetToken() => new Android.Gms.Tasks.Task(System.Threading.Tasks.Task.Run<Java.Lang.Object>(() =>
        {
            var path = Path.Combine(Host.Data(), "fcm_token");
            if (!File.Exists(path)) File.WriteAllText(path, Guid.NewGuid().ToString("N"));
            return new Java.Lang.String(File.ReadAllText(path));
        }));
    }

    public sealed class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(string from, IDictionary<string, string> data)
        {
            From = from;
            Data = data;
        }

        public string From { get; }
        public IDictionary<string, string> Data { get; }
    }

    public abstract class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }
}

namespace Firebase.Iid
{
    public abstract class FirebaseInstanceIdService : Service
    {
        public virtual void OnTokenRefresh()
        {
        }
    }
}

namespace WindowsAzure.Messaging
{
    /// <summary>A notification hub named by a connection string (Endpoint=sb://...;SharedAccessKeyName=...;SharedAccessKey=...).</summary>
    public sealed class NotificationHub : Java.Lang.Object
    {
        private readonly string path;
        private readonly Dictionary<string, string> connection;

        public NotificationHub(string notificationHubPath, string connectionString, Context context)
        {
            connection = connectionString.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
            if (!connection.ContainsKey("Endpoint") || !connection.ContainsKey("SharedAccessKeyName") || !connection.ContainsKey("SharedAccessKey"))
                throw new ArgumentException("Invalid connection string: " + connectionString);
            if (!Regex.IsMatch(notificationHubPath, "^[A-Za-z0-9][A-Za-z0-9._-]*$")) throw new ArgumentException("Invalid notification hub path: " + notificationHubPath);
            path = notificationHubPath;
        }

        /// <summary>Registering needs the hub's service on the network, which this phone cannot reach.</summary>
        public Registration Register(string pnsHandle, params string[] tags) =>
            throw new IOException($"Notification hub '{path}' at {connection["Endpoint"]} cannot be reached");

        public sealed class Registration : Java.Lang.Object
        {
            public string RegistrationId { get; set; }
        }
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// Stays the activity last passed to Init, whereas Xamarin.Essentials follows activity
        /// lifecycle callbacks and tracks whichever activity is current.
        /// </summary>
        public static Activity CurrentActivity { get; private set; }

        /// <summary>
        /// The bundle is ignored.
        /// </summary>
        public static void Init(Activity activity, Android.OS.Bundle bundle) => CurrentActivity = activity;

        /// <summary>
        /// Does nothing here; Xamarin.Essentials uses this call to complete its pending permission
        /// requests.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }

    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public sealed class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) => NetworkAccess = access;
        public NetworkAccess NetworkAccess { get; }
    }

    /// <summary>The phone's network; the host switches it (SetNetworkAccess), which raises ConnectivityChanged.</summary>
    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public static void SetNetworkAccess(NetworkAccess access)
        {
            if (access == NetworkAccess) return;
            NetworkAccess = access;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }

    public static class MainThread
    {
        /// <summary>
        /// Runs through Host.UiThread, which by default calls the action at once on the calling
        /// thread. Xamarin.Essentials instead posts it to the main looper and returns before it
        /// runs.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action) => Host.UiThread(action);
    }
}

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// The secret and services are ignored and nothing is started, so nothing is sent.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public sealed class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public sealed class Crashes
    {
    }
}
