/*
 * Saves a byte array in the app's own external Downloads folder, overwriting any file with the
 * same name. New files are registered with the system DownloadManager as PDFs, and the result can
 * be opened in a viewer through a FileProvider URI.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Net;
using AndroidX.Core.Content;
using MvvmCross;
using MvvmCross.Platforms.Android;
using Selnotor.DataModels.Services;
using Java.IO;
using MvvmCross.Plugin.Messenger;

namespace Selnotor.Client.Android.Services
{
    public sealed class PlatformFileService : IPlatformFileService
    {
        private readonly IAppSettingsService appSettingsService;

        public PlatformFileService(IAppSettingsService appSettingsService)
        {
            this.appSettingsService = appSettingsService;
        }

        public void WriteToDownloadDirectory(String fileName, Byte[] contentBytes, Boolean openAfterWrite)
        {
            var targetPath = Application.Context.GetExternalFilesDir(global::Android.OS.Environment.DirectoryDownloads).AbsolutePath;
            var filePath = System.IO.Path.Combine(targetPath, fileName);
            // Checked before writing, so an overwrite does not add a second Downloads entry.
            var isExisting = System.IO.File.Exists(filePath);

            System.IO.File.WriteAllBytes(filePath, contentBytes);

            if (!isExisting)
            {
                var top = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();

                var downloadManager = (DownloadManager)top.Activity.GetSystemService(Context.DownloadService);
                // The MIME type is always PDF, whatever fileName says; the entry is
                // media-scannable and shows a notification.
                downloadManager.AddCompletedDownload(fileName, fileName, true, "application/pdf", filePath, contentBytes.Length, true);
            }

            // The braced block below runs only when openAfterWrite is true.
            if (!openAfterWrite) return;
            {
                var top = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();

                var file = new Java.IO.File(filePath);
                // Must match a FileProvider authority the app declares, or GetUriForFile throws.
                var auth = "selnotor.client.android.fileprovider";

                var intent = new Intent(Intent.ActionView);

                var fileUri = FileProvider.GetUriForFile(Application.Context, auth, file);

                // Lets the viewer app read the content URI.
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                intent.SetDataAndType(fileUri, "application/pdf");
                top.Activity.StartActivity(intent);
            }
        }
    }
}
