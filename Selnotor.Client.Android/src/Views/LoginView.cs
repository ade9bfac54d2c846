/*
 * Shows the login screen for LoginViewModel, titled with the navbar_today_header string, and
 * passes permission results to Xamarin.Essentials.
 */
using System.Diagnostics.CodeAnalysis;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.Widget;
using MvvmCross.Platforms.Android;
using Selnotor.BusinessLayer.ViewModels;

namespace Selnotor.Client.Android.Views
{
  [SuppressMessage("ReSharper", "UnusedMember.Global", Justification = "The method is pushed by the system")]
  public sealed class LoginView : MvvmCross.Platforms.Android.Views.MvxActivity<LoginViewModel>
  {
    protected override void OnCreate(Bundle bundle)
    {
      base.OnCreate(bundle);
      SetContentView(Resource.Layout.LoginView);

      SetTitle(GetString(Resource.String.navbar_today_header));
      // AdjustPan moves the window content up when the soft keyboard opens, instead of resizing
      // the layout, so the focused field stays visible.
      Window.SetSoftInputMode(SoftInput.AdjustPan);
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
    {
      Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
      base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }
    
    private void SetTitle(string title)
    {
      Title = title;

      // The support action bar may be absent, so its title is set only when it exists. The
      // activity title is set in either case.
      if (SupportActionBar != null)
      {
        SupportActionBar.Title = title;
      }
    }
  }
}
