// Stand-in for the AndroidX libraries the app calls (AppCompat, Core, DrawerLayout, Fragment,
// Preference, RecyclerView and the layout containers its layouts name): fragments are run by the
// activity's fragment manager; preference screens are read from the app's Resources/xml files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id);
        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
    }

    /// <summary>Content uris for files of the app's data folder.</summary>
    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var root = Path.GetFullPath(Host.DataDirectory) + Path.DirectorySeparatorChar;
            // Only files under Host.DataDirectory are mapped, as if that folder were the sole
            // configured root, and the uri path is the file's path below it with no root-name
            // segment; AndroidX FileProvider reads its roots from the provider's paths XML and
            // puts the matching root's name first in the path.
            if (!file.AbsolutePath.StartsWith(root)) throw new ArgumentException("Failed to find configured root that contains " + file.AbsolutePath);
            return Android.Net.Uri.Parse($"content://{authority}/{file.AbsolutePath.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '/')}");
        }

        /// <summary>The file a content or file uri stands for.</summary>
        public static string GetPath(Android.Net.Uri uri)
        {
            var parsed = new Uri(uri.ToString());
            return parsed.IsFile ? parsed.LocalPath : Path.Combine(Host.DataDirectory, Uri.UnescapeDataString(parsed.AbsolutePath.TrimStart('/')));
        }
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public sealed class Builder : Java.Lang.Object
        {
            private readonly Notification notification = new Notification();

            public Builder(Context context)
            {
            }

            /// <summary>
            /// The icon is dropped in this stub, and so is the channel id in SetChannelId; AndroidX
            /// stores both on the built notification.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetChannelId(string channelId) => this;
            public Notification Build() => notification;
        }
    }

    /// <summary>Posted notifications go to Host.Notifications by id; a new one replaces the one of the same id.</summary>
    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        public void Notify(int id, Notification notification)
        {
            lock (Host.Notifications) Host.Notifications[id] = notification;
        }

        public void Cancel(int id)
        {
            lock (Host.Notifications) Host.Notifications.Remove(id);
        }
    }
}

namespace AndroidX.Core.View
{
    public static class GravityCompat
    {
        public const int Start = 8388611;
        public const int End = 8388613;
    }
}

namespace AndroidX.Core.Graphics.Drawable
{
    public static class DrawableCompat
    {
        /// <summary>
        /// Returns a new drawable with the same name and tint, so a tint set on the result does not
        /// reach the argument; AndroidX DrawableCompat.Wrap on API 23 and later returns the
        /// argument itself.
        /// </summary>
        public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) =>
            new Android.Graphics.Drawables.Drawable(drawable.Name) { Tint = drawable.Tint };

        public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint) => drawable.Tint = new Color(tint);
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        private View.IOnClickListener navigationListener;

        public Toolbar(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
            Title = attrs == null ? null : context.Resources.ResolveText(attrs.GetAttributeValue(null, "title"));
        }

        public string Title { get; set; }
        public string Subtitle { get; set; }

        public void SetNavigationOnClickListener(View.IOnClickListener listener) => navigationListener = listener;

        /// <summary>A tap on the navigation (home) button.</summary>
        public bool PerformNavigationClick()
        {
            navigationListener?.OnClick(this);
            return navigationListener != null;
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class ActionBar : Java.Lang.Object
    {
        private readonly AndroidX.AppCompat.Widget.Toolbar toolbar;

        internal ActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) => this.toolbar = toolbar;

        public string Title
        {
            get => toolbar.Title;
            set => toolbar.Title = value;
        }

        public string Subtitle
        {
            get => toolbar.Subtitle;
            set => toolbar.Subtitle = value;
        }

        /// <summary>
        /// This setter and the two after it have empty bodies here; in AppCompat they switch the up
        /// arrow, the title and a custom view on the action bar.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool enabled)
        {
        }

        public void SetDisplayShowTitleEnabled(bool enabled)
        {
        }

        public void SetDisplayShowCustomEnabled(bool enabled)
        {
        }
    }

    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public AppCompatActivity()
        {
        }

        public AppCompatActivity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public ActionBar SupportActionBar { get; private set; }

        internal override void OnTitleChanged(string newTitle)
        {
            if (SupportActionBar != null) SupportActionBar.Title = newTitle;
        }

        /// <summary>The toolbar becomes the action bar and takes the activity's title.</summary>
        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar)
        {
            SupportActionBar = toolbar == null ? null : new ActionBar(toolbar);
            if (toolbar != null && Title != null) toolbar.Title = Title;
        }
    }

    public class ActionBarDrawerToggle : Java.Lang.Object, AndroidX.DrawerLayout.Widget.DrawerLayout.IDrawerListener
    {
        private readonly AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout;

        /// <summary>
        /// The activity and both description resource ids are ignored; AndroidX uses them for the
        /// indicator drawable and its accessibility descriptions.
        /// </summary>
        public ActionBarDrawerToggle(Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes) =>
            this.drawerLayout = drawerLayout;

        public bool DrawerIndicatorEnabled { get; set; } = true;

        /// <summary>Whether the indicator shows the drawer as open.</summary>
        public bool ShowsOpen { get; private set; }

        public void SyncState() => ShowsOpen = drawerLayout?.IsDrawerOpen(AndroidX.Core.View.GravityCompat.Start) == true;

        public void OnConfigurationChanged(Configuration newConfig) => SyncState();

        public virtual void OnDrawerOpened(View drawerView) => ShowsOpen = true;

        public virtual void OnDrawerClosed(View drawerView) => ShowsOpen = false;
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    public class DrawerLayout : ViewGroup
    {
        private readonly List<IDrawerListener> listeners = new List<IDrawerListener>();
        private bool open;

        public DrawerLayout(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }

        /// <summary>
        /// The gravity is ignored and one flag stands for the whole layout, unlike AndroidX, which
        /// checks the drawer attached at that edge.
        /// </summary>
        public bool IsDrawerOpen(int gravity) => open;

        public void OpenDrawer(int gravity)
        {
            if (open) return;
            open = true;
            foreach (var listener in listeners.ToList()) listener.OnDrawerOpened(this);
        }

        public void CloseDrawers()
        {
            if (!open) return;
            open = false;
            foreach (var listener in listeners.ToList()) listener.OnDrawerClosed(this);
        }

        public void AddDrawerListener(IDrawerListener listener) => listeners.Add(listener);

        public void RemoveDrawerListener(IDrawerListener listener) => listeners.Remove(listener);

        public interface IDrawerListener
        {
            void OnDrawerOpened(View drawerView);
            void OnDrawerClosed(View drawerView);
        }
    }
}

namespace AndroidX.Fragment.App
{
    /// <summary>A fragment; its fragment manager attaches it, makes its view in the container and runs its life with the activity's.</summary>
    public class Fragment : Java.Lang.Object
    {
        public Fragment()
        {
        }

        public Fragment(IntPtr handle, JniHandleOwnership transfer)
        {
        }

        public FragmentActivity Activity { get; internal set; }
        public Context Context => Activity;
        public View View { get; internal set; }
        public string Tag { get; internal set; }
        public int Id { get; internal set; }
        public bool HasOptionsMenu { get; set; }
        public bool IsAdded => Activity != null;
        public bool IsHidden { get; internal set; }
        public bool IsVisible => IsAdded && !IsHidden && View?.Visibility == ViewStates.Visible;
        /// <summary>
        /// Fixed false in this stub; in AndroidX it is true for a fragment inflated from a fragment
        /// tag in a layout.
        /// </summary>
        public bool IsInLayout => false;
        public bool IsResumed { get; internal set; }
        internal bool Created { get; set; }
        internal bool Started { get; set; }
        public Resources Resources => Resources.App;
        public LayoutInflater LayoutInflater => Activity.LayoutInflater;

        public string GetString(int resId) => Resources.GetString(resId);

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager manager;
        private readonly List<Action> ops = new List<Action>();
        private bool addToBackStack;

        internal FragmentTransaction(FragmentManager manager) => this.manager = manager;

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            ops.Add(() => manager.Replace(containerViewId, fragment, tag, addToBackStack));
            return this;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            ops.Add(() => manager.Show(fragment, containerViewId, tag));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            ops.Add(() => manager.Hide(fragment, true));
            return this;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            addToBackStack = true;
            return this;
        }

        /// <summary>
        /// Operations run at once in the order they were added, and 0 is returned; AndroidX Commit
        /// schedules them on the main thread and returns the back stack entry index, or a negative
        /// number when AddToBackStack was not called.
        /// </summary>
        public int Commit()
        {
            foreach (var op in ops) op();
            return 0;
        }
    }

    /// <summary>Runs transactions at once; a transaction added to the back stack is undone by Back.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        private readonly FragmentActivity activity;
        private readonly List<Fragment> added = new List<Fragment>();
        private readonly Stack<(Fragment Added, List<Fragment> Removed, int Container)> backStack = new Stack<(Fragment, List<Fragment>, int)>();

        internal FragmentManager(FragmentActivity activity) => this.activity = activity;

        public IList<Fragment> Fragments => added.ToList();

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public bool PopBackStackImmediate()
        {
            if (backStack.Count == 0) return false;
            var (current, removed, container) = backStack.Pop();
            Hide(current, true);
            foreach (var fragment in removed) Show(fragment, container, fragment.Tag);
            return true;
        }

        internal void Replace(int container, Fragment fragment, string tag, bool addToBackStack)
        {
            var removed = added.Where(f => f.Id == container).ToList();
            foreach (var old in removed) Hide(old, !addToBackStack);
            Show(fragment, container, tag);
            if (addToBackStack) backStack.Push((fragment, removed, container));
        }

        internal void Show(Fragment fragment, int container, string tag)
        {
            var parent = activity.FindViewById<ViewGroup>(container) ?? throw new ArgumentException($"No view found for id 0x{container:x} for fragment {fragment.GetType().Name}");
            fragment.Activity = activity;
            fragment.Id = container;
            fragment.Tag = tag;
            added.Add(fragment);
            fragment.OnAttach(activity);
            if (!fragment.Created)
            {
                fragment.Created = true;
                fragment.OnCreate(null);
            }

            fragment.View = fragment.OnCreateView(activity.LayoutInflater, parent, null);
            if (fragment.View != null)
            {
                parent.AddView(fragment.View);
                fragment.OnViewCreated(fragment.View, null);
            }

            if (activity.State >= ActivityState.Started && activity.State <= ActivityState.Paused) Start(fragment);
            if (activity.State == ActivityState.Resumed) Resume(fragment);
            if (fragment.HasOptionsMenu) activity.InvalidateOptionsMenu();
        }

        internal void Hide(Fragment fragment, bool destroy)
        {
            Pause(fragment);
            Stop(fragment);
            fragment.OnDestroyView();
            if (fragment.View != null) fragment.View.Parent?.RemoveView(fragment.View);
            fragment.View = null;
            added.Remove(fragment);
            if (destroy)
            {
                fragment.OnDestroy();
                fragment.Created = false;
            }

            // OnDetach runs even when destroy is false, so a fragment replaced onto the back stack
            // detaches here and gets OnAttach again when popped; AndroidX keeps such a fragment
            // attached and created and calls only OnDestroyView.
            fragment.OnDetach();
            fragment.Activity = null;
            if (fragment.HasOptionsMenu) activity.InvalidateOptionsMenu();
        }

        internal void Dispatch(ActivityState state)
        {
            foreach (var fragment in added.ToList())
            {
                switch (state)
                {
                    case ActivityState.Started: Start(fragment); break;
                    case ActivityState.Resumed: Resume(fragment); break;
                    case ActivityState.Paused: Pause(fragment); break;
                    case ActivityState.Stopped: Stop(fragment); break;
                    case ActivityState.Destroyed: Hide(fragment, true); break;
                }
            }
        }

        internal void CreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            foreach (var fragment in added.Where(f => f.HasOptionsMenu).ToList()) fragment.OnCreateOptionsMenu(menu, inflater);
        }

        internal bool OptionsItemSelected(IMenuItem item) => added.Where(f => f.HasOptionsMenu).ToList().Any(f => f.OnOptionsItemSelected(item));

        private static void Start(Fragment fragment)
        {
            if (fragment.Started) return;
            fragment.Started = true;
            fragment.OnStart();
        }

        private static void Resume(Fragment fragment)
        {
            Start(fragment);
            if (fragment.IsResumed) return;
            fragment.IsResumed = true;
            fragment.OnResume();
        }

        private static void Pause(Fragment fragment)
        {
            if (!fragment.IsResumed) return;
            fragment.IsResumed = false;
            fragment.OnPause();
        }

        private static void Stop(Fragment fragment)
        {
            if (!fragment.Started) return;
            fragment.Started = false;
            fragment.OnStop();
        }
    }

    public class FragmentActivity : Activity
    {
        public FragmentActivity() => SupportFragmentManager = new FragmentManager(this);

        public FragmentActivity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) => SupportFragmentManager = new FragmentManager(this);

        public FragmentManager SupportFragmentManager { get; }

        protected override void OnStart()
        {
            base.OnStart();
            SupportFragmentManager.Dispatch(ActivityState.Started);
        }

        protected override void OnResume()
        {
            base.OnResume();
            SupportFragmentManager.Dispatch(ActivityState.Resumed);
        }

        protected override void OnPause()
        {
            SupportFragmentManager.Dispatch(ActivityState.Paused);
            base.OnPause();
        }

        protected override void OnStop()
        {
            SupportFragmentManager.Dispatch(ActivityState.Stopped);
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            SupportFragmentManager.Dispatch(ActivityState.Destroyed);
            base.OnDestroy();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            SupportFragmentManager.CreateOptionsMenu(menu, MenuInflater);
            return true;
        }

        internal override bool DispatchOptionsItemSelected(IMenuItem item) => SupportFragmentManager.OptionsItemSelected(item);

        /// <summary>Back pops the fragment back stack first, and finishes the activity when it is empty.</summary>
        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStackImmediate()) base.OnBackPressed();
        }
    }
}

namespace AndroidX.Preference
{
    public class Preference : Java.Lang.Object
    {
        private bool visible = true;

        internal Preference(string kind, string key, string title, bool visible)
        {
            Kind = kind;
            Key = key;
            Title = title;
            this.visible = visible;
        }

        public string Kind { get; }
        public string Key { get; }
        public string Title { get; set; }
        internal View Row { get; set; }

        public bool Visible
        {
            get => visible;
            set
            {
                visible = value;
                if (Row != null) Row.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public event EventHandler<PreferenceClickEventArgs> PreferenceClick;

        public bool PerformClick()
        {
            var args = new PreferenceClickEventArgs(this);
            PreferenceClick?.Invoke(this, args);
            return args.Handled;
        }

        public sealed class PreferenceClickEventArgs : EventArgs
        {
            public PreferenceClickEventArgs(Preference preference) => Preference = preference;
            public Preference Preference { get; }
            public bool Handled { get; set; } = true;
        }
    }

    /// <summary>
    /// A preference screen from a Resources/xml file; its view lists one row per preference (the row's
    /// content description is the key) and a tap on a row clicks the preference.
    /// </summary>
    public abstract class PreferenceFragmentCompat : AndroidX.Fragment.App.Fragment
    {
        private readonly List<Preference> preferences = new List<Preference>();

        public IReadOnlyList<Preference> Preferences => preferences;

        public abstract void OnCreatePreferences(Bundle savedInstanceState, string rootKey);

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            OnCreatePreferences(savedInstanceState, null);
        }

        public void AddPreferencesFromResource(int preferencesResId) => Add(Resources.LoadXml("xml", preferencesResId));

        public Preference FindPreference(string key) => preferences.FirstOrDefault(p => p.Key == key);

        /// <summary>
        /// A plain list of text rows stands in for the RecyclerView AndroidX builds, and it comes
        /// from the flattened preference list, so the children of a nested screen show on this
        /// screen too, where AndroidX shows the nested screen as one row that opens them.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var list = new LinearLayout(Activity);
            foreach (var preference in preferences)
            {
                var row = new TextView(Activity) { Text = preference.Title, ContentDescription = preference.Key, Visibility = preference.Visible ? ViewStates.Visible : ViewStates.Gone };
                row.Click += (sender, args) => preference.PerformClick();
                preference.Row = row;
                list.AddView(row);
            }

            return list;
        }

        private void Add(XElement element)
        {
            foreach (var child in element.Elements())
            {
                string Attr(string name) => child.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;
                preferences.Add(new Preference(child.Name.LocalName, Attr("key"), Resources.ResolveText(Attr("title")), Attr("isPreferenceVisible") != "false"));
                Add(child);
            }
        }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public RecyclerView(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }

        public RecyclerView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public class ViewHolder : Java.Lang.Object
        {
            public ViewHolder(View itemView) => ItemView = itemView;
            public View ItemView { get; }
        }
    }
}
