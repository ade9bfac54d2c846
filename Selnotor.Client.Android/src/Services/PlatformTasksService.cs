using System;
using System.IO;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Gms.Tasks;
using Android.Views.InputMethods;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Java.IO;
using Selnotor.BusinessLayer.Services.SyncTasks;
using Selnotor.BusinessLayer.ViewModels;
using Selnotor.Client.Android.BackgroundWorker;
using Selnotor.Client.Android.Helpers;
using Selnotor.Client.Android.Utils;
using Selnotor.Client.Android.Views;
using Selnotor.DataModels;
using Selnotor.DataModels.Services;
using File = Java.IO.File;
using Path = System.IO.Path;

namespace Selnotor.Client.Android.Services
{
    /// <summary>
    /// Android implementation of the platform services. Most file helpers resolve names against the
    /// app's private FilesDir, so callers pass bare file names rather than paths.
    /// </summary>
    public sealed class PlatformTasksService : IPlatformTasksService
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Displays a notification to the user
        /// </summary>
        /// <param name="msg">Message to be displayed</param>
        [Obsolete]
        public void DisplayNotification(CloudMessage msg)
        {
            var intent = new Intent(Application.Context, typeof(DrawerView));

            var amendmentsVmRequest = new MvvmCross.ViewModels.MvxViewModelRequest<AmendmentsViewModel>(null, null);
            var serializer = MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.ViewModels.IMvxNavigationSerializer>();

            string data = serializer.Serializer.SerializeObject(amendmentsVmRequest);

            // The serialized MvvmCross request carries no parameters. The activity that receives
            // the "Amendment" extra must deserialize it with the same navigation serializer.
            intent.PutExtra("Amendment", data);

            // Request code 9 with OneShot means the pending intent can be used only once. A later
            // notification built with the same request code and target refers to the same pending
            // intent.
            var pendingIntent = PendingIntent.GetActivity(Application.Context, 9, intent, PendingIntentFlags.OneShot);

            //Build the notification:
            NotificationCompat.Builder builder = new NotificationCompat.Builder(Application.Context)
                .SetSmallIcon(Resource.Drawable.ic_warning_white_24dp)
                .SetContentTitle(msg.Title)
                .SetContentText(msg.Body)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent);

            var channelId = "selnotor.client.android.default";

            // API 26 is Android O, the first level that drops notifications which name no channel.
            if ((int)global::Android.OS.Build.VERSION.SdkInt >= 26)
            {
                // With Android O notification channels need to be configured and used:
                // "Checks if this channelId exists, if it doesn’t it’ll create the channelId with it's information.
                // Once the channelId has been created, You can update it’s information by using that channelId again with different parameters."

                var notificationManager =
                    (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);

                NotificationChannel channel = notificationManager.GetNotificationChannel(channelId);
                // A channel is created only once. Later changes to its name, importance or
                // vibration here have no effect on devices where the channel already exists.
                if (channel == null)
                {
                    channel = new NotificationChannel(channelId, "Selnotor default channel", NotificationImportance.Default);
                    channel.EnableVibration(true);
                    channel.LockscreenVisibility = NotificationVisibility.Public;
                    notificationManager.CreateNotificationChannel(channel);
                }
                // Set the notification channel to the same channelId used to create the notificationManagerCompat
                builder.SetChannelId(channelId);
            }

            NotificationManagerCompat notificationManagerCompat = NotificationManagerCompat.From(Application.Context);
            // The fixed id 0 makes each new notification replace the previous one instead of
            // stacking.
            notificationManagerCompat.Notify(0, builder.Build());
        }

        /// <summary>
        /// Creates a new Stream for an embedded file.
        /// </summary>
        /// <returns>The stream for the asset.</returns>
        /// <param name="name">The name of the file.</param>
        public Stream CreateStreamForAsset(string name)
        {
            var assets = Application.Context.Assets;
            Logger.Debug("Opening Stream for Asset '{0}'.", name);
            // The caller owns the returned stream and must dispose it.
            return assets.Open(name, global::Android.Content.Res.Access.Streaming);
        }

        // http://docs.mono-android.net/?link=T%3aAndroid.Content.Context
        // http://docs.mono-android.net/?link=m%3aAndroid.Content.Context.OpenFileInput%28System.String%29

        /// <summary>
        /// Saves the String data into a file in a platform-specific location.
        /// </summary>
        /// <param name="filename">file name to use for storing data.</param>
        /// <param name="data">byte[] data that should be stored.</param>
        public void SaveFile(string filename, byte[] data)
        {
            Logger.Info(string.Format("Saving file '{0}' into directory '{1}'.", filename, Application.Context.FilesDir));
            // Private mode truncates any existing file of the same name, so this call always
            // overwrites and never appends.
            using (var stream = Application.Context.OpenFileOutput(filename, global::Android.Content.FileCreationMode.Private))
            {
                stream.Write(data, 0, data.Length);
                stream.Close();
            }
        }

        /// <summary>
        /// Loads data from a file.
        /// </summary>
        /// <returns>The data loaded from the file.</returns>
        /// <param name="filename">File name to use for loading data.</param>
        public byte[] LoadFile(string filename)
        {
            var context = Application.Context;
            Logger.Info(string.Format("Loading data from file '{0}' in directory '{1}'.", filename, context.FilesDir));
            File file = new File(context.FilesDir, filename);
            if (!file.Exists())
            {
                // A missing file gives an empty array, not null. Callers cannot tell a missing
                // file apart from an empty one.
                return new byte[0];
            }

            var data = new byte[file.Length()];
            using (var stream = context.OpenFileInput(filename))
            {
                if (stream == null)
                {
                    return null;
                }

                // Reads until the buffer sized from the file length is full or the stream ends.
                var read = 0;
                int count;
                while (read < data.Length && (count = stream.Read(data, read, data.Length - read)) > 0)
                    read += count;
                stream.Close();
            }

            return data;
        }

        /// <summary>
        /// Renames a file.
        /// </summary>
        /// <param name="oldfilename">Old file name.</param>
        /// <param name="newfilename">New file name.</param>
        public void RenameFile(string oldfilename, string newfilename)
        {
            var context = Application.Context;

            File oldfile = new File(context.FilesDir, oldfilename);
            File newfile = new File(context.FilesDir, newfilename);

            // An existing target is never overwritten. The RenameTo result is ignored, so a
            // missing source file fails silently.
            if (newfile.Exists())
            {
                throw new Exception("File already exists");
            }

            oldfile.RenameTo(newfile);
        }

        /// <summary>
        /// Check if a file exists.
        /// </summary>
        /// <param name="filename">File name to use to check file's existance.</param>
        public bool FileExists(string filename)
        {
            var context = Application.Context;

            File file = new File(context.FilesDir, filename);

            return file.Exists();
        }

        /// <summary>
        /// Returns all files of the application directory.
        /// </summary>
        public string[] Files()
        {
            var context = Application.Context;

            // Only plain file names in FilesDir are listed; subdirectories are skipped and never
            // recursed into.
            return context.FilesDir.ListFiles()
                        .Where(file => !file.IsDirectory)
                        .Select(file => file.Name)
                        .ToArray();
        }

        /// <summary>
        /// Deletes a file.
        /// </summary>
        /// <param name="filename">File name to use to delete file.</param>
        public void DeleteFile(string filename)
        {
            var context = Application.Context;

            File file = new File(context.FilesDir, filename);

            Logger.Info("Deleting file '" + filename + "'.");

            // A missing file is not an error, because the Delete result is ignored.
            file.Delete();
        }

        /// <summary>
        /// Forces hiding of the soft keyboard.
        /// </summary>
        public void HideSoftKeyboard()
        {
            var topActivity = MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>();
            // This returns early when no activity is on top or nothing has focus. The lambda reads
            // CurrentFocus again later, after the check.
            if (topActivity.Activity?.CurrentFocus == null)
            {
                return;
            }

            topActivity.Activity.RunOnUiThread(() => {
                    var imm = (InputMethodManager)topActivity.Activity.GetSystemService(Context.InputMethodService);

                    imm.HideSoftInputFromWindow(
                        topActivity.Activity.CurrentFocus.WindowToken,
                        HideSoftInputFlags.None);

                    topActivity.Activity.CurrentFocus.ClearFocus();
                }
            );
        }

        /// <summary>
        /// Schedules the sync job or starts our background worker if it isn't running yet.
        /// </summary>
        [Obsolete]
        public void StartBackgroundService()
        {
            // The same lock is taken again in IsBackgroundServiceRunning. C# monitors are
            // reentrant, so the nested lock on the same thread does not deadlock.
            lock (BackgroundServiceLock)
            {
                // On API 25 and above, the sync runs as a JobScheduler job. Scheduling again with
                // the same SyncJobId replaces the pending job instead of adding a second one.
                if ((int)global::Android.OS.Build.VERSION.SdkInt >= 25)
                {
                    var scheduler = (global::Android.App.Job.JobScheduler)Application.Context.GetSystemService("jobscheduler");
                    var builder = Application.Context.CreateJobInfoBuilderForSync()
                        .SetPersisted(false)
                        .SetRequiredNetworkType(global::Android.App.Job.NetworkType.Any);

                    if ((int)global::Android.OS.Build.VERSION.SdkInt >= 28)
                    {
                        // SetImportantWhileForeground exists only from API 28 onward.
                        builder.SetImportantWhileForeground(true);
                    }

                    scheduler.Schedule(builder.Build());
                }
                else
                {
                    //In case the BackgroundWorkerService is already running, we don't need to start it once again.
                    if (IsBackgroundServiceRunning())
                        return;

                    // This path runs only below API 25 and starts the legacy service directly.
                    var intent = new Intent(Application.Context, typeof(BackgroundWorkerServiceRunner));
                    Application.Context.StartService(intent);
                }
            }
        }

        /// <summary>
        /// Copies all of the files of our application into the public directory of the phone.
        /// </summary>
        public void CopyFilesToPublicStorage()
        {
            var globals = MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidGlobals>();
            var context = globals.ApplicationContext;

            try
            {
                var source = context.FilesDir;
                var destination = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryDownloads);

                // When the public Downloads directory is missing, this falls back to the
                // app-specific external directory. If neither exists, it logs and copies nothing.
                if (!destination.Exists())
                {
                    var ExternalPath = context.GetExternalFilesDir(null);

                    if (ExternalPath != null && ExternalPath.Exists())
                    {
                        destination = ExternalPath;
                    }
                    else
                    {
                        Logger.Warn("No public directory found to copy files to.");
                        return;
                    }
                }
                // The copies always land in a "files" subfolder of the chosen destination.
                destination = new File(destination.AbsolutePath, "files");

                if (!destination.Exists())
                {
                    destination.Mkdir();
                }

                source = context.FilesDir;

                FileUtils.CopyDirectory(source, destination);
            }
            catch (System.Exception e)
            {
                // Every failure is logged and swallowed, so callers never see an exception.
                Logger.Error(e, "Couldn't copy files from '{0}'.", context.FilesDir);
            }
        }

        /// <summary>
        /// Copies the database file from private storage to public Downloads, or to the app's
        /// external directory as a fallback. Any existing copy there is replaced. Errors are logged
        /// and not rethrown.
        /// </summary>
        public void CopyDbToPublicStorage(string dbName)
        {
            try
            {
                var globals = MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidGlobals>();
                var context = globals.ApplicationContext;

                var filePath = context.GetFileStreamPath(dbName);
                var source = filePath.AbsolutePath;
                var destination = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryDownloads).AbsolutePath;

                if (!System.IO.Directory.Exists(destination))
                {
                    var ExternalPath = context.GetExternalFilesDir(null);
                    if (ExternalPath != null && ExternalPath.Exists())
                    {
                        destination = ExternalPath.AbsolutePath;
                    }
                    else
                    {
                        Logger.Warn("No public directory found to copy DB to.");
                        return;
                    }
                }
                var destPath = Path.Combine(destination, dbName);
                Logger.Info("Creating a copy of Database from {0} to {1}.", source, destPath);

                if (System.IO.File.Exists(destPath))
                {
                    System.IO.File.Delete(destPath);
                }

                System.IO.File.Copy(source, destPath, true);
            }
            catch (System.Exception e)
            {
                Logger.Error(e, "Couldn't copy Database for user with name '{0}'.", dbName);
            }
        }

        /// <summary>
        /// Performs a full synchronisation of all data in both directions, making sure that the local data is equal to the server data.
        /// </summary>
        public void PerformFullSync()
        {
            SyncTaskHelper.SyncWithServer();
        }

        /// <summary>
        /// Gets a localized text from the Os dependent resources
        /// </summary>
        /// <param name="languageKey">Key to look for</param>
        /// <returns>Localized text</returns>
        public string Translate(string languageKey)
        {
            return AndroidUtils.GetStringByName<PlatformTasksService>(Application.Context, languageKey, null);
        }

        /// <summary>
        /// Invokes a runnable task
        /// </summary>
        /// <param name="task">Task to be invoked</param>
        public void InvokeInBackground(Action task)
        {
            // The action runs on AsyncTask's shared executor, off the UI thread.
            global::Android.OS.AsyncTask.Execute(new Java.Lang.Runnable(task));
        }

        /// <summary>
        /// Invokes an action on the UI thread
        /// </summary>
        /// <param name="task">Task to be executed</param>
        public void InvokeOnUIThread(Action task)
        {
            var topActivity = MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>();
            // The action is dropped silently when no activity is on top.
            topActivity.Activity?.RunOnUiThread(task);
        }

        [Obsolete]
        private bool IsBackgroundServiceRunning()
        {
            lock (BackgroundServiceLock)
            {
                // Find out if still running..
                ActivityManager manager = Application.Context.GetSystemService(Context.ActivityService) as ActivityManager;
                var backgroundServiceRunnerName = Java.Lang.Class.FromType(typeof(BackgroundWorkerServiceRunner)).Name;
                if (manager != null)
                {
                    foreach (var service in manager.GetRunningServices(int.MaxValue))
                    {
                        // Compares the service's Java class name against its ClassName, which the
                        // platform reports as a fully qualified Java name.
                        if (backgroundServiceRunnerName.Equals(service.Service.ClassName))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        static readonly object BackgroundServiceLock = new object();
    }
}
