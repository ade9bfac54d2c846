// Stand-in for Mono.Android's Android.Content (contexts, intents, resources, assets, packages): the
// app's resources are read from its Resources/ folder by the names of its Resource class, as aapt
// would have compiled them; its folders are folders of the host's data directory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.App;
using Android.App.Job;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views.InputMethods;

namespace Android.Content
{
    /// <summary>
    /// Imitates Android contexts, intents and resources on a desktop host. A Context hands out
    /// files under the host's data directory, shared system services, and resources read from the
    /// app's Resource class, values XML files and manifest. StartActivity passes intents to the
    /// host, while StartService runs the service directly. Resources.App is rebuilt whenever the
    /// host's app assembly or directory changes.
    /// </summary>
    public class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string DownloadService = "download";
        public const string NotificationService = "notification";
        public const string ActivityService = "activity";
        public const string JobSchedulerService = "jobscheduler";

        private static readonly Dictionary<string, Java.Lang.Object> Services = new Dictionary<string, Java.Lang.Object>();

        public Context()
        {
        }

        public Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        public virtual Context ApplicationContext => Application.Context;
        public Resources Resources => Resources.App;
        public AssetManager Assets { get; } = new AssetManager();
        public string PackageName => Resources.Package;
        public PackageManager PackageManager { get; } = new PackageManager();
        public ApplicationInfo ApplicationInfo => new ApplicationInfo { PackageName = PackageName };
        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public Java.IO.File FilesDir => new Java.IO.File(Host.Data("files"));
        public Java.IO.File GetExternalFilesDir(string type) => new Java.IO.File(type == null ? Host.Data("external") : Host.Data("external", type));
        public Java.IO.File GetFileStreamPath(string name) => new Java.IO.File(FilesDir, name);
        public Stream OpenFileOutput(string name, FileCreationMode mode) => new FileStream(GetFileStreamPath(name).AbsolutePath, mode == FileCreationMode.Append ? FileMode.Append : FileMode.Create);
        public Stream OpenFileInput(string name) => File.OpenRead(GetFileStreamPath(name).AbsolutePath);

        public Permission CheckSelfPermission(string permission) =>
            Host.DeniedPermissions.Contains(permission) ? Permission.Denied : Permission.Granted;

        /// <summary>
        /// One static table serves every context, unlike Android, which gives each context its own
        /// managers; the JobScheduler keeps the context that first asked for it, and an unknown
        /// name is cached as null.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            lock (Services)
            {
                if (!Services.TryGetValue(name, out var service))
                {
                    service = name switch
                    {
                        InputMethodService => new InputMethodManager(),
                        DownloadService => new DownloadManager(),
                        NotificationService => new NotificationManager(),
                        ActivityService => new ActivityManager(),
                        JobSchedulerService => new JobScheduler(this),
                        _ => null
                    };
                    Services[name] = service;
                }

                return service;
            }
        }

        public virtual void StartActivity(Intent intent)
        {
            if (Host.StartActivity == null) throw new InvalidOperationException("No host to start " + intent);
            Host.StartActivity(this, intent, -1);
        }

        /// <summary>Starts an intent service: it is created and handles the intent on a worker thread.</summary>
        public ComponentName StartService(Intent intent)
        {
            // Each call creates a new instance and calls OnCreate, then runs OnStartCommand on a
            // thread-pool task; Android keeps one running instance, calls OnCreate once and
            // delivers OnStartCommand on the main thread.
            var service = (Service)Activator.CreateInstance(intent.Component.Type);
            service.OnCreate();
            System.Threading.Tasks.Task.Run(() => service.OnStartCommand(intent, 0, 1));
            return intent.Component;
        }
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper()
        {
        }

        public ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }
    }

    public sealed class ContentResolver : Java.Lang.Object
    {
    }

    public enum FileCreationMode
    {
        Private = 0,
        Append = 32768
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        GrantWriteUriPermission = 2,
        NewTask = 268435456
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, Java.Lang.Class cls) => Type = cls.Type;
        public ComponentName(Context context, Type type) => Type = type;
        public Type Type { get; }
        public string ClassName => Type.FullName;
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string CategoryDefault = "android.intent.category.DEFAULT";

        public Intent()
        {
        }

        public Intent(string action) => Action = action;
        public Intent(Context context, Type type) => Component = new ComponentName(context, type);

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ComponentName Component { get; set; }
        public ActivityFlags Flags { get; set; }
        public Dictionary<string, object> Extras { get; } = new Dictionary<string, object>();

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, Java.Lang.Object value) => Put(name, value);
        public string GetStringExtra(string name) => Extras.TryGetValue(name, out var value) ? value as string : null;
        public void RemoveExtra(string name) => Extras.Remove(name);
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }

        private Intent Put(string name, object value)
        {
            Extras[name] = value;
            return this;
        }

        public override string ToString() => Component?.ClassName ?? Action;
    }

    public interface IDialogInterface
    {
        void Cancel();
        void Dismiss();
    }

    public interface IDialogInterfaceOnClickListener
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public sealed class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;
        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1
    }

    public sealed class PackageManager : Java.Lang.Object
    {
        public const string FeatureCamera = "android.hardware.camera";

        /// <summary>The phone's features; it has a camera unless the host says otherwise.</summary>
        public static HashSet<string> Features { get; } = new HashSet<string> { FeatureCamera };

        public bool HasSystemFeature(string feature) => Features.Contains(feature);

        /// <summary>
        /// The flags are ignored and any package name gets the app's version name, where Android
        /// throws NameNotFoundException for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags) =>
            new PackageInfo { PackageName = packageName, VersionName = Resources.App.Manifest("versionName") };
    }

    public sealed class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
    }

    public sealed class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
    }
}

namespace Android.Content.Res
{
    public enum Access
    {
        Unknown,
        Random,
        Streaming,
        Buffer
    }

    public sealed class Configuration : Java.Lang.Object
    {
    }

    /// <summary>The app's Assets/ folder.</summary>
    public sealed class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName, Access mode = Access.Streaming) =>
            File.OpenRead(Path.Combine(Host.AppDirectory, "Assets", fileName));
    }

    public sealed class TypedArray : Java.Lang.Object
    {
        private readonly IList<int> ids;
        internal TypedArray(IList<int> ids) => this.ids = ids;
        public int Length() => ids.Count;
        public int GetResourceId(int index, int defValue) => index < ids.Count && ids[index] != 0 ? ids[index] : defValue;
        /// <summary>
        /// Recycle does nothing, so the array stays readable afterwards; Android's TypedArray
        /// throws when it is recycled twice.
        /// </summary>
        public void Recycle()
        {
        }
    }

    /// <summary>
    /// The app's resources: the int ids of its <c>Resource</c> class (Layout, Id, String, ...) and the
    /// files under Resources/ (layout, menu, xml, values).
    /// </summary>
    public sealed class Resources : Java.Lang.Object
    {
        public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

        private static Resources app;
        private readonly Dictionary<(string, string), int> ids = new Dictionary<(string, string), int>();
        private readonly Dictionary<(string, int), string> names = new Dictionary<(string, int), string>();
        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        private readonly Dictionary<string, string> colors = new Dictionary<string, string>();
        private readonly Dictionary<string, List<string>> arrays = new Dictionary<string, List<string>>();
        private readonly XElement manifest;
        private readonly Assembly assembly;
        private readonly string directory = Host.AppDirectory;

        public static Resources App
        {
            get
            {
                var assembly = Host.AppAssembly ?? Application.Context?.GetType().Assembly;
                if (app?.assembly != assembly || app.directory != Host.AppDirectory) app = new Resources(assembly);
                return app;
            }
        }

        private Resources(Assembly assembly)
        {
            this.assembly = assembly;
            var resource = assembly?.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedTypes().Any(n => n.Name == "Layout"))
                ?? throw new InvalidOperationException("The app has no Resource class with layouts.");
            foreach (var kind in resource.GetNestedTypes())
            {
                var type = kind.Name == "Attribute" ? "attr" : kind.Name.ToLowerInvariant();
                foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    var id = (int)field.GetValue(null);
                    ids[(type, field.Name)] = id;
                    names[(type, id)] = field.Name;
                }
            }

            var values = Path.Combine(Host.AppDirectory, "Resources", "values");
            foreach (var file in Directory.Exists(values) ? Directory.GetFiles(values, "*.xml") : new string[0])
            {
                foreach (var element in XDocument.Load(file).Root.Elements())
                {
                    var name = (string)element.Attribute("name");
                    switch (element.Name.LocalName)
                    {
                        case "string": strings[name] = Unescape(element.Value); break;
                        case "color": colors[name] = element.Value.Trim(); break;
                        case "array":
                        case "string-array":
                        case "integer-array": arrays[name] = element.Elements("item").Select(i => i.Value.Trim()).ToList(); break;
                    }
                }
            }

            var manifestFile = Path.Combine(Host.AppDirectory, "Properties", "AndroidManifest.xml");
            manifest = File.Exists(manifestFile) ? XDocument.Load(manifestFile).Root : null;
        }

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        internal string Package => (string)manifest?.Attribute("package") ?? Application.Context?.GetType().Namespace?.ToLowerInvariant();

        internal string Manifest(string attribute) => (string)manifest?.Attribute(XName.Get(attribute, AndroidNamespace));

        /// <summary>
        /// defPackage is ignored and name must be the bare entry, while Android also accepts a
        /// "package:type/entry" name.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage) => ids.TryGetValue((defType, name), out var id) ? id : 0;

        /// <summary>The name of a resource id of the given kind ("layout", "string", ...).</summary>
        public string GetResourceEntryName(string type, int id) =>
            names.TryGetValue((type, id), out var name) ? name : throw new NotFoundException($"No {type} resource with id 0x{id:x}");

        public string GetString(int id)
        {
            var name = GetResourceEntryName("string", id);
            return strings.TryGetValue(name, out var text) ? text : throw new NotFoundException("String resource without value: " + name);
        }

        /// <summary>Formats like Java's String.format (%s, %d, %1$s ...).</summary>
        public string GetString(int id, params Java.Lang.Object[] formatArgs)
        {
            // Only %%, %s, %d and %f with an optional n$ index are replaced, each by the
            // argument's ToString, so widths and precisions such as %.2f stay as written, unlike
            // Java; "%2$s of %1$s" with ("a", "b") gives "b of a".
            var text = GetString(id);
            if (formatArgs == null || formatArgs.Length == 0) return text;
            var next = 0;
            return Regex.Replace(text, @"%%|%(?:(\d+)\$)?[sdf]", m => m.Value == "%%" ? "%" :
                formatArgs[m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++]?.ToString());
        }

        /// <summary>A text attribute: "@string/name" resolved, anything else as written.</summary>
        public string ResolveText(string value) =>
            value != null && value.StartsWith("@string/") ? GetString(GetIdentifier(value.Substring(8), "string", null)) : value;

        /// <summary>A reference "@kind/name" (or "@+id/name") as the id of the Resource class, 0 when it has none.</summary>
        public int ResolveId(string reference)
        {
            if (reference == null || !reference.StartsWith("@")) return 0;
            var parts = reference.TrimStart('@', '+').Split('/');
            return parts.Length == 2 ? GetIdentifier(parts[1], parts[0], null) : 0;
        }

        public int GetColor(int id) => ParseColor(GetResourceEntryName("color", id));

        private int ParseColor(string name)
        {
            if (!colors.TryGetValue(name, out var value)) throw new NotFoundException("Color resource without value: " + name);
            if (value.StartsWith("@color/")) return ParseColor(value.Substring(7));
            var hex = value.TrimStart('#');
            if (hex.Length <= 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
            if (hex.Length == 6) hex = "FF" + hex;
            return unchecked((int)uint.Parse(hex, NumberStyles.HexNumber));
        }

        public Graphics.Drawables.Drawable GetDrawable(int id) => new Graphics.Drawables.Drawable(GetResourceEntryName("drawable", id));

        public TypedArray ObtainTypedArray(int id)
        {
            var name = GetResourceEntryName("array", id);
            return new TypedArray(arrays.TryGetValue(name, out var items) ? items.Select(ResolveId).ToList() : throw new NotFoundException("Array without items: " + name));
        }

        /// <summary>The file of a layout, menu or xml resource; a missing file is an error, as on a phone.</summary>
        public XElement LoadXml(string type, int id)
        {
            var path = Path.Combine(Host.AppDirectory, "Resources", type, GetResourceEntryName(type, id) + ".xml");
            if (!File.Exists(path)) throw new NotFoundException("Resource file missing: " + path);
            return XDocument.Load(path).Root;
        }

        private static string Unescape(string text)
        {
            text = text.Trim();
            if (text.Length > 1 && text[0] == '"' && text[^1] == '"') text = text.Substring(1, text.Length - 2);
            return Regex.Replace(text, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value);
        }

        public sealed class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}
