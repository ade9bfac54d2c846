using Android.Widget;
using MvvmCross;
using MvvmCross.Platforms.Android;
using Selnotor.Client.Android.Utils;
using Selnotor.DataModels.Services;

namespace Selnotor.Client.Android.Services
{
    /// <summary>
    /// Toast-based message service. The text argument is a resource key, not display text.
    /// </summary>
    public sealed class ToastService : IToastService
    {
        /// <summary>
        /// Displays a message using a native mechanism (UIAlertView, Toast), making sure that the text is displayed on the UI thread.
        /// </summary>
        /// <param name="text">Text key to display.</param>
        /// <param name="longDuration">True if the text should be displayed for a long duration, false for a normal duration. Defaults to false.</param>
        public void Message(string text, bool longDuration = false)
        {
            var globals = Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();
            var context = globals.ApplicationContext;
            var topActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();

            // The key is localized before the toast is built. The toast is posted only when a top
            // activity exists; otherwise it is dropped.
            var localizedText = AndroidUtils.GetStringByName<ToastService>(context, text);

            if (longDuration)
            {
                topActivity.Activity?.RunOnUiThread(() => {
                    var toast = Toast.MakeText(context, localizedText, ToastLength.Long);
                    toast.Show();
                }
           );
            }
            else
            {
                topActivity.Activity?.RunOnUiThread(() => {
                    var toast = Toast.MakeText(context, localizedText, ToastLength.Short);
                    toast.Show();
                }
           );
            }
        }
    }
}
