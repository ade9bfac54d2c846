/*
 * Starts the MvvmCross application for the Android process, using Setup and App, and sets up crash
 * reporting around it. OnCreate hooks fatal NLog logging to three sources of unhandled exceptions,
 * prepares the NLog cache, runs the base start-up and then starts App Center analytics and crash
 * reporting.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using MvvmCross.Platforms.Android.Views;
using Selnotor.BusinessLayer;
using Selnotor.Client.Shared;

namespace Selnotor.Client.Android
{
  [global::Android.App.Application(Debuggable = false)]
  public class SelnotorApplication : MvxAndroidApplication<Setup, App>
  {
    public SelnotorApplication()
    {
    }

    /// <summary>
    /// The Xamarin.Android runtime calls this when it must create the managed peer for an existing
    /// Java object.
    /// </summary>
    public SelnotorApplication(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public override void OnCreate()
    {
      // These handlers are hooked first so that exceptions thrown during the later start-up steps
      // are logged too.
      InitializeUnhandledExceptions();

      SetupShared.SetupNLogCache();
      base.OnCreate();

      Microsoft.AppCenter.AppCenter.Start("<APPCENTER_APP_SECRET>", typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));
    }

    private static void InitializeUnhandledExceptions()
    {
      global::Android.Runtime.AndroidEnvironment.UnhandledExceptionRaiser += (sender, args) =>
      {
        NLog.LogManager.GetLogger(string.Empty).Fatal(args.Exception, "Unhandled Exception");
      };

      AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
      {
        // A thrown object that is not an Exception becomes null here, so only the message is
        // logged.
        NLog.LogManager.GetLogger(string.Empty).Fatal(args.ExceptionObject as Exception, "Unhandled Exception");
      };

      TaskScheduler.UnobservedTaskException += (sender, args) =>
      {
        NLog.LogManager.GetLogger(string.Empty).Fatal(args.Exception, "Unhandled Exception");
      };
    }
  }
}
