using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;

namespace Selnotor.Client.Android.Utils
{
    public static class ImageUtils
    {
        public static bool CameraExists()
        {
            return Application.Context.PackageManager.HasSystemFeature(PackageManager.FeatureCamera);
        }

        /// <summary>
        /// The first decode reads only the bounds. The file is then decoded at full size and scaled
        /// to the target while keeping its aspect ratio. For example, with a 4000x3000 source and
        /// an 800x600 target, the width becomes 600*1.333=800. With a 600x800 target, the height
        /// becomes 600/1.333=450.
        /// </summary>
        public static Bitmap LoadAndResizeBitmap(string fileName, int targetWidth, int targetHeight)
        {
            // First we get the the dimensions of the file on disk
            var options = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeFile(fileName, options);

            var outHeight = options.OutHeight;
            var outWidth = options.OutWidth;

            // Next we calculate the ratio that we need to resize the image by
            // in order to fit the requested dimensions.

            // First we set that we want to width/height pairs to map up exactly to the original
            options.InSampleSize = 1;

            // Next we set InJustDecodeBounds to false, because now we want to actually decode the file
            options.InJustDecodeBounds = false;

            options.InPurgeable = true;

            var bitmap = BitmapFactory.DecodeFile(fileName, options);

            var ratio = (float)outWidth / (float)outHeight;
            var target = (float)targetWidth / (float)targetHeight;

            var newWidth = targetWidth;
            var newHeight = targetHeight;

            if (target > 1)
            {
                newWidth = (int)(targetHeight * ratio);
            }
            else
            {
                newHeight = (int)(targetWidth / ratio);
            }

            var resizedBitmap = Bitmap.CreateScaledBitmap(bitmap, newWidth, newHeight, true);
            // The full-size bitmap is freed at once. The caller owns the resized one.
            bitmap.Recycle();

            return resizedBitmap;
        }
    }
}
