// Stand-in for the phone itself (no Android SDK here): what the Android stand-in hands to the program
// that plays the phone - the app's folders, the UI thread, started activities, open dialogs, toasts,
// notifications and downloads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Android.App;
using Android.Content;

namespace Android
{
    public static class Host
    {
        /// <summary>Folder holding the app's Resources/, Assets/ and Properties/ (as built next to the app).</summary>
        public static string AppDirectory { get; set; } = AppContext.BaseDirectory;

        /// <summary>Folder of the installed app's data; a new folder is a fresh install.</summary>
        public static string DataDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "android-data");

        /// <summary>The app's assembly, whose <c>Resource</c> class names the resources; found from the Application when unset.</summary>
        public static Assembly AppAssembly { get; set; }

        /// <summary>Runs an action on the UI thread; runs it at once unless the host has a UI thread.</summary>
        public static Action<Action> UiThread { get; set; } = action => action();

        /// <summary>An activity was started from a context: (caller, intent, request code or -1).</summary>
        public static Action<Context, Intent, int> StartActivity { get; set; }

        /// <summary>An activity called Finish.</summary>
        public static Action<Activity> ActivityFinished { get; set; }

        public static readonly HashSet<string> DeniedPermissions = new HashSet<string>();
        public static readonly List<Dialog> Dialogs = new List<Dialog>();
        public static readonly List<string> Toasts = new List<string>();
        public static readonly Dictionary<int, Notification> Notifications = new Dictionary<int, Notification>();
        public static readonly List<string> Downloads = new List<string>();

        internal static void Add<T>(ICollection<T> list, T item)
        {
            lock (list) list.Add(item);
        }

        internal static string Data(params string[] parts)
        {
            var path = Path.Combine(DataDirectory, Path.Combine(parts));
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
