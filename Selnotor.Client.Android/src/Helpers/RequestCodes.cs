/*
 * Enums of request codes for an activity result and for permission requests; each enum numbers its
 * members from 0 in declaration order.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Selnotor.Client.Android.Helpers
{
    public enum ActivityRequestCode
    {
        StartTakePicture
    }

    public enum PermissionRequestCode
    {
        StartTakePicture,
        StartChoosePicture
    }
}
