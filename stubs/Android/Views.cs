// Stand-in for Mono.Android's Android.Views: views that keep their properties and raise their events,
// the layout inflater that builds the view tree from the app's Resources/layout files, menus from
// Resources/menu, and the soft keyboard.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterVertical = 16,
        Center = 17
    }

    public enum SoftInput
    {
        AdjustPan = 32,
        AdjustResize = 16
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = -2147483648
    }

    public sealed class Window : Java.Lang.Object
    {
        /// <summary>
        /// Ignores the mode, unlike Android, which applies it to how the window adjusts to the soft
        /// keyboard.
        /// </summary>
        public void SetSoftInputMode(SoftInput mode)
        {
        }
    }

    [Register("android/view/View")]
    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        public View(Context context) : this(context, null)
        {
        }

        public View(Context context, IAttributeSet attrs)
        {
            Context = context;
            if (attrs == null) return;
            var resources = context.Resources;
            var id = resources.ResolveId(attrs.GetAttributeValue(Resources.AndroidNamespace, "id"));
            Id = id == 0 ? NoId : id;
            Visibility = attrs.GetAttributeValue(Resources.AndroidNamespace, "visibility") switch
            {
                "gone" => ViewStates.Gone,
                "invisible" => ViewStates.Invisible,
                _ => ViewStates.Visible
            };
            Enabled = attrs.GetAttributeValue(Resources.AndroidNamespace, "enabled") != "false";
            ContentDescription = resources.ResolveText(attrs.GetAttributeValue(Resources.AndroidNamespace, "contentDescription"));
        }

        public View(IntPtr handle, JniHandleOwnership transfer)
        {
        }

        public Context Context { get; }
        public int Id { get; set; } = NoId;
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public string ContentDescription { get; set; }
        public object Tag { get; set; }
        public ViewGroup Parent { get; internal set; }
        /// <summary>
        /// A new view here already has width MatchParent and height WrapContent, while on Android
        /// LayoutParameters stays null until the view is given parameters, for example by inflation
        /// into a parent.
        /// </summary>
        public ViewGroup.LayoutParams LayoutParameters { get; set; } = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
        /// <summary>
        /// Always false, as this stub has no layout pass; on Android it is true while one runs.
        /// </summary>
        public bool IsInLayout => false;
        /// <summary>
        /// Each view gets a new token, even when no window holds it; Android gives null for a view
        /// that is not attached to a window.
        /// </summary>
        public IBinder WindowToken { get; } = new Android.OS.Binder();
        public Color? BackgroundColor { get; private set; }

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public virtual View FindViewById(int id) => id != NoId && Id == id ? this : null;

        public void SetBackgroundColor(Color color) => BackgroundColor = color;

        /// <summary>A tap: the Click event, as a tap on the phone.</summary>
        public virtual bool PerformClick()
        {
            // A disabled view does nothing here and returns false; Android's PerformClick calls
            // the click listener regardless of Enabled.
            if (!Enabled) return false;
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public bool RequestFocus()
        {
            // Focus goes to any view whose Context is an Activity, with no focusable check;
            // Android refuses focus to a view that is not focusable.
            var activity = Activity();
            if (activity != null) activity.CurrentFocus = this;
            return activity != null;
        }

        public void ClearFocus()
        {
            var activity = Activity();
            if (activity?.CurrentFocus == this) activity.CurrentFocus = null;
        }

        /// <summary>
        /// Empty: nothing is measured or laid out here, unlike Android, which schedules a layout
        /// pass.
        /// </summary>
        public void RequestLayout()
        {
        }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
        }

        /// <summary>Called after the inflater added the view's children.</summary>
        protected internal virtual void OnFinishInflate()
        {
        }

        private Android.App.Activity Activity() => Context as Android.App.Activity;

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public sealed class LongClickEventArgs : EventArgs
        {
        }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => size | (int)mode;
        }
    }

    [Register("android/view/ViewGroup")]
    public class ViewGroup : View
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }

        public ViewGroup(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => children[index];
        public IReadOnlyList<View> Children => children;

        public virtual void AddView(View child)
        {
            child.Parent?.RemoveView(child);
            children.Add(child);
            child.Parent = this;
        }

        public virtual void RemoveView(View child)
        {
            children.Remove(child);
            child.Parent = null;
        }

        public virtual void RemoveAllViews()
        {
            foreach (var child in children.ToList()) RemoveView(child);
        }

        public override View FindViewById(int id) => base.FindViewById(id) ?? children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    public class InflateException : Exception
    {
        public InflateException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Builds views from a layout file of the app. Each element names a view class: by its Java name
    /// (the class's [Register] name), by its .NET full name, by its short name within android.widget /
    /// android.view, or else by its class name. A factory, when set, may create each view itself.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly Dictionary<string, Type> TypesByName = new Dictionary<string, Type>();
        private static List<Type> viewTypes;

        public LayoutInflater(Context context) => Context = context;

        public Context Context { get; }

        public IFactory Factory { get; set; }

        public static LayoutInflater From(Context context) => context is Android.App.Activity activity ? activity.LayoutInflater : new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var xml = Context.Resources.LoadXml("layout", resource);
            // The merge children are added to root whatever attachToRoot says; Android throws
            // InflateException unless root is non-null and attachToRoot is true.
            if (xml.Name.LocalName == "merge")
            {
                foreach (var child in xml.Elements()) Add(root, child);
                return root;
            }

            var view = Build(xml, root);
            if (root != null && attachToRoot) root.AddView(view);
            return view;
        }

        public View CreateView(string name, IAttributeSet attrs)
        {
            var type = FindType(name) ?? throw new InflateException("Error inflating class " + name + ": no such view");
            try
            {
                return (View)(type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) }) != null
                    ? Activator.CreateInstance(type, Context, attrs)
                    : Activator.CreateInstance(type, Context));
            }
            catch (TargetInvocationException e)
            {
                throw new InflateException("Error inflating class " + name, e.InnerException);
            }
        }

        private View Build(XElement element, ViewGroup parent)
        {
            if (element.Name.LocalName == "include")
            {
                var included = Inflate(Context.Resources.ResolveId((string)element.Attribute("layout")), parent, false);
                var id = Context.Resources.ResolveId((string)element.Attribute(XName.Get("id", Resources.AndroidNamespace)));
                if (id != 0) included.Id = id;
                return included;
            }

            var name = element.Name.LocalName == "view" ? (string)element.Attribute("class") : element.Name.LocalName;
            var attrs = new XmlAttributeSet(element);
            var view = Factory?.OnCreateView(parent, name, Context, attrs) ?? CreateView(name, attrs);
            if (view is ViewGroup group)
            {
                foreach (var child in element.Elements()) Add(group, child);
            }

            view.OnFinishInflate();
            return view;
        }

        private void Add(ViewGroup group, XElement child)
        {
            // A requestFocus element is skipped, so no view takes focus from the layout as it does
            // on Android.
            if (child.Name.LocalName == "requestFocus" || child.Name.LocalName == "menu") return;
            group.AddView(Build(child, group));
        }

        private static Type FindType(string name)
        {
            lock (TypesByName)
            {
                if (TypesByName.TryGetValue(name, out var found)) return found;
                viewTypes ??= ViewTypes();
                found = Match(name) ?? Match(name, viewTypes = ViewTypes());
                if (found != null) TypesByName[name] = found;
                return found;
            }
        }

        private static Type Match(string name, List<Type> types = null)
        {
            types ??= viewTypes;
            string JavaName(Type t) => t.GetCustomAttribute<RegisterAttribute>(false)?.Name.Replace('/', '.');
            var simple = name.Split('.').Last();
            var full = name.Contains('.') ? new[] { name } : new[] { "android.widget." + name, "android.view." + name, "android.webkit." + name };
            return types.FirstOrDefault(t => full.Any(f => string.Equals(JavaName(t), f, StringComparison.OrdinalIgnoreCase) || string.Equals(t.FullName, f, StringComparison.OrdinalIgnoreCase)))
                ?? types.FirstOrDefault(t => t.Name == simple && JavaName(t) == null)
                ?? types.FirstOrDefault(t => t.Name == simple);
        }

        private static List<Type> ViewTypes()
        {
            var mine = typeof(View).Assembly;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == mine || a.GetReferencedAssemblies().Any(r => r.Name == mine.GetName().Name))
                .SelectMany(a => a.GetExportedTypes())
                .Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
                .ToList();
        }

        public interface IFactory
        {
            /// <summary>Creates the view of an element, or returns null to leave it to the inflater.</summary>
            View OnCreateView(View parent, string name, Context context, IAttributeSet attrs);
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        int GroupId { get; }
        string TitleFormatted { get; }
        Drawable Icon { get; }
        View ActionView { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsChecked { get; }
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetIcon(Drawable icon);
    }

    public interface IMenu
    {
        int Size();
        IMenuItem GetItem(int index);
        IMenuItem FindItem(int id);
        void SetGroupVisible(int group, bool visible);
        void Clear();
    }

    /// <summary>A menu built from a Resources/menu file; items inside groups and sub-menus are flattened.</summary>
    public sealed class Menu : Java.Lang.Object, IMenu
    {
        private readonly List<MenuItem> items = new List<MenuItem>();

        public int Size() => items.Count;
        public IMenuItem GetItem(int index) => items[index];
        public IMenuItem FindItem(int id) => items.FirstOrDefault(i => i.ItemId == id);
        public IReadOnlyList<IMenuItem> Items => items;

        public void SetGroupVisible(int group, bool visible)
        {
            foreach (var item in items.Where(i => i.GroupId == group)) item.SetVisible(visible);
        }

        public void Clear() => items.Clear();

        internal void Add(MenuItem item) => items.Add(item);
    }

    public sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        internal MenuItem(int id, int group, string title, Drawable icon, View actionView, bool visible)
        {
            ItemId = id;
            GroupId = group;
            TitleFormatted = title;
            Icon = icon;
            ActionView = actionView;
            IsVisible = visible;
        }

        public int ItemId { get; }
        public int GroupId { get; }
        public string TitleFormatted { get; }
        public Drawable Icon { get; private set; }
        public View ActionView { get; }
        public bool IsVisible { get; private set; }
        public bool IsEnabled { get; private set; } = true;
        public bool IsChecked { get; private set; }

        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetChecked(bool @checked) { IsChecked = @checked; return this; }
        public IMenuItem SetIcon(int iconRes) { Icon = iconRes == 0 ? null : Resources.App.GetDrawable(iconRes); return this; }
        public IMenuItem SetIcon(Drawable icon) { Icon = icon; return this; }
    }

    public class MenuInflater : Java.Lang.Object
    {
        private readonly Context context;

        public MenuInflater(Context context) => this.context = context;

        public void Inflate(int menuRes, IMenu menu) => Add((Menu)menu, context.Resources.LoadXml("menu", menuRes), 0);

        private void Add(Menu menu, XElement element, int group)
        {
            var res = context.Resources;
            foreach (var child in element.Elements())
            {
                string Attr(string name) => child.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;
                if (child.Name.LocalName == "group")
                {
                    Add(menu, child, res.ResolveId(Attr("id")));
                    continue;
                }

                if (child.Name.LocalName != "item") continue;
                var icon = res.ResolveId(Attr("icon"));
                var actionLayout = res.ResolveId(Attr("actionLayout"));
                var actionView = actionLayout != 0 ? LayoutInflater.From(context).Inflate(actionLayout, null)
                    : Attr("actionViewClass") != null ? new LayoutInflater(context).CreateView(Attr("actionViewClass"), null) : null;
                // Of an item's flags only visible is read; enabled and checked in the file are
                // ignored, so items start enabled and unchecked, where Android applies them.
                menu.Add(new MenuItem(res.ResolveId(Attr("id")), group, res.ResolveText(Attr("title")), icon == 0 ? null : res.GetDrawable(icon), actionView, Attr("visible") != "false"));
                foreach (var sub in child.Elements().Where(e => e.Name.LocalName == "menu")) Add(menu, sub, group);
            }
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0
    }

    public sealed class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Ignores both arguments and always returns true, unlike Android, which hides the keyboard
        /// of the given window.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
    }
}
