/*
 * Captures a photo with the camera app or picks one from the library, and hands it as JPEG bytes
 * to a callback keyed by a caller-supplied Guid. Taking a picture happens in two steps.
 * StartTakePicture creates a temporary file, records the callback and launches the camera intent.
 * EndTakePicture, called after the camera returns, loads, resizes and compresses that file and
 * then deletes it. Two dictionaries link the file URI to its Guid and the Guid to its callback,
 * and lastImgUri marks the capture that EndTakePicture finishes. Choosing a picture goes through
 * the MvvmCross picture chooser and completes in its callbacks.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Plugin.PictureChooser;
using RestSharp.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using Selnotor.Client.Android.Utils;
using Selnotor.Client.Android.Helpers;
using Selnotor.DataModels.Services;
using Xamarin.Essentials;
using ImageFormat = Selnotor.DataModels.Services.ImageFormat;
using Uri = Android.Net.Uri;

namespace Selnotor.Client.Android.Services
{
    public sealed class PlatformImageService : IPlatformImageService
    {
        /// <summary>
        /// Per-request state; it currently holds only the result callback.
        /// </summary>
        private struct ImageContext
        {
            public Action<byte[], ImageFormat> ResultCallback;
        }

        private readonly IMvxAndroidCurrentTopActivity currentTopActivity;
        private readonly IAppSettingsService appSettingsService;
        /// <summary>
        /// Maps each pending Guid to its callback for both capture and choose. Add throws if the
        /// same Guid is still pending.
        /// </summary>
        private readonly Dictionary<Guid, ImageContext> mapTaskToGuid;
        /// <summary>
        /// Maps each camera file URI back to the Guid of its request.
        /// </summary>
        private readonly Dictionary<Uri, Guid> mapGuidToImg;
        /// <summary>
        /// Only the newest capture is tracked; each StartTakePicture overwrites it.
        /// </summary>
        private Uri lastImgUri;

        public PlatformImageService(
            IAppSettingsService appSettingsService,
            IMvxAndroidCurrentTopActivity currentTopActivity)
        {
            this.currentTopActivity = currentTopActivity;
            this.appSettingsService = appSettingsService;

            this.mapTaskToGuid = new Dictionary<Guid, ImageContext>();
            this.mapGuidToImg = new Dictionary<Uri, Guid>();
        }

        /// <summary>
        /// Returns without recording anything or invoking result when there is no camera or a
        /// permission is missing.
        /// </summary>
        public void StartTakePicture(Guid guid, Action<byte[], ImageFormat> result)
        {
            if (!ImageUtils.CameraExists())
            {
                return;
            }

            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                // Runtime permission checks apply only from API 23 (M); older versions grant
                // permissions at install.
                if (Application.Context.CheckSelfPermission(Manifest.Permission.Camera) == global::Android.Content.PM.Permission.Denied ||
                    Application.Context.CheckSelfPermission(Manifest.Permission.WriteExternalStorage) == global::Android.Content.PM.Permission.Denied)
                {
                    this.currentTopActivity.Activity.RequestPermissions(new string[]
                    {
                        Manifest.Permission.Camera,
                        Manifest.Permission.WriteExternalStorage
                    }, (int)PermissionRequestCode.StartTakePicture);

                    return;
                }
            }

            var directory = Application.Context.GetExternalFilesDir(global::Android.OS.Environment.DirectoryPictures);
            // The temporary file goes into the app's external Pictures directory with the Guid as
            // its name prefix. EndTakePicture later rebuilds its path from that directory.
            var file = Java.IO.File.CreateTempFile(guid.ToString(), ".jpg", directory);
            // The authority string has to match the FileProvider declared for the app.
            var uri = AndroidX.Core.Content.FileProvider.GetUriForFile(Application.Context.ApplicationContext, "selnotor.client.android.fileprovider", file);


            var camIntent = new Intent(MediaStore.ActionImageCapture);
            // These flags let the camera app read and write through the content URI.
            camIntent.SetFlags(ActivityFlags.GrantReadUriPermission);
            camIntent.AddFlags(ActivityFlags.GrantWriteUriPermission);
            camIntent.PutExtra(MediaStore.ExtraOutput, uri);

            // The mappings are recorded before the camera starts so that EndTakePicture can find
            // them.
            mapTaskToGuid.Add(guid, new ImageContext()
            {
                ResultCallback = result
            });

            this.mapGuidToImg.Add(uri, guid);
            this.lastImgUri = uri;

            // Without an activity the mappings stay recorded, but no camera is launched.
            if (this.currentTopActivity?.Activity != null)
            {
                this.currentTopActivity.Activity.StartActivityForResult(camIntent, (int)ActivityRequestCode.StartTakePicture);
            }
        }

        /// <summary>
        /// Meant to be called after the camera activity returns. It finishes only the most recent
        /// capture and does nothing if that capture is already handled or none was started.
        /// </summary>
        public void EndTakePicture()
        {
            if (this.lastImgUri == null || !this.mapGuidToImg.ContainsKey(this.lastImgUri))
                return;

            Guid guid = this.mapGuidToImg[this.lastImgUri];

            if (!this.mapTaskToGuid.ContainsKey(guid))
                return;

            ImageContext ctx = this.mapTaskToGuid[guid];

            var directoryPath = Application.Context.GetExternalFilesDir(global::Android.OS.Environment.DirectoryPictures).AbsolutePath;
            var fileName = this.lastImgUri.LastPathSegment;
            // Relies on the URI's last path segment being the temporary file's name.
            var path = System.IO.Path.Combine(directoryPath, fileName);

            // Scaled using CacheImageSize for both bounds. A null result means the file could not
            // be loaded.
            var resizedImgBitmap = ImageUtils.LoadAndResizeBitmap(path, this.appSettingsService.CacheImageSize, this.appSettingsService.CacheImageSize);
            if (resizedImgBitmap == null)
            {
                // The failure path reports null bytes and cleans up the file and both mappings,
                // just as the success path does.
                ctx.ResultCallback.Invoke(null, ImageFormat.JPEG);
                System.IO.File.Delete(path);
                this.mapGuidToImg.Remove(this.lastImgUri);
                this.mapTaskToGuid.Remove(guid);
                return;
            }

            using (MemoryStream memory = new MemoryStream())
            {
                // CacheImageQuality is passed as the JPEG quality, which Compress expects in the
                // range 0–100.
                resizedImgBitmap.Compress(Bitmap.CompressFormat.Jpeg, this.appSettingsService.CacheImageQuality, memory);
                ctx.ResultCallback.Invoke(memory.ToArray(), ImageFormat.JPEG);
            }

            // Frees the bitmap's native pixel memory once its bytes have been copied out.
            resizedImgBitmap.Recycle();
            GC.Collect();

            System.IO.File.Delete(path);
            this.mapGuidToImg.Remove(this.lastImgUri);
            this.mapTaskToGuid.Remove(guid);
        }

        /// <summary>
        /// Asks only for storage permission and returns without recording anything if it is
        /// missing.
        /// </summary>
        public void StartChoosePicture(Guid guid, Action<byte[], ImageFormat> result)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M && global::Android.App.Application.Context.CheckSelfPermission(Manifest.Permission.WriteExternalStorage) == global::Android.Content.PM.Permission.Denied)
            {
                this.currentTopActivity.Activity.RequestPermissions(new string[]
                {
                    Manifest.Permission.WriteExternalStorage
                }, (int)PermissionRequestCode.StartChoosePicture);

                return;
            }

            mapTaskToGuid.Add(guid, new ImageContext()
            {
                ResultCallback = result
            });

            // The chooser is resolved and started on the main thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                var chooseImageTask = MvvmCross.Mvx.IoCProvider.Resolve<IMvxPictureChooserTask>();
                chooseImageTask.ChoosePictureFromLibrary(this.appSettingsService.CacheImageSize, this.appSettingsService.CacheImageQuality, stream =>
                {
                    // Looks the Guid up again when the chooser finishes and removes it after the
                    // callback runs.
                    var ctx = this.mapTaskToGuid[guid];
                    var imageBytes = stream.ReadAsBytes();
                    ctx.ResultCallback?.Invoke(imageBytes, ImageFormat.JPEG);
                    this.mapTaskToGuid.Remove(guid);
                }, () =>
                {
                    // Cancel delivers null bytes and then removes the pending entry.
                    this.mapTaskToGuid[guid].ResultCallback?.Invoke(null, ImageFormat.JPEG);
                    this.mapTaskToGuid.Remove(guid);
                });
            });
        }
    }
}
