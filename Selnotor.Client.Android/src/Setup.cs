/*
 * Configures MvvmCross for the Android client: Serilog logging, the assemblies scanned for views
 * and value converters, extra converters and binding targets, and the view presenter. Shared
 * set-up steps go to a SetupShared instance, which is created with this object and called at the
 * first and last initialization stages. At the end of the last stage a background task starts.
 * After ten seconds it connects cloud messaging and turns each received message into an amendments
 * sync. Amendment messages with text also raise a notification.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using Google.Android.Material.Navigation;
using Microsoft.Extensions.Logging;
using MvvmCross.Base;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Plugin.PictureChooser;
using MvvmCross.Plugin.Visibility;
using MvvmCross.Views;
using Serilog;
using Serilog.Extensions.Logging;
using Selnotor.BusinessLayer;
using Selnotor.BusinessLayer.MvxAddons.ValueConverters;
using Selnotor.BusinessLayer.Services.SyncTasks;
using Selnotor.Client.Android.MvxAddons;
using Selnotor.Client.Android.MvxAddons.BindingTargets;
using Selnotor.Client.Shared;
using Mvx = MvvmCross.Mvx;

namespace Selnotor.Client.Android
{
  public class Setup : MvxAndroidSetup<App>
  {
    private readonly SetupShared setupShared;

    public Setup()
    {
      setupShared = new SetupShared();
    }

    protected override ILoggerFactory CreateLogFactory()
    {
      // The Serilog factory below is given no logger, so it writes through this global Log.Logger,
      // which must be assigned first.
      Log.Logger = new LoggerConfiguration()
                   .MinimumLevel.Debug()
                   .CreateLogger();
      return new SerilogLoggerFactory();
    }

    protected override ILoggerProvider CreateLogProvider()
    {
      return new SerilogLoggerProvider();
    }

    protected override IEnumerable<Assembly> AndroidViewAssemblies
    {
      get
      {
        // Adds the Material and RecyclerView assemblies so that their view types can be resolved
        // when layouts are inflated.
        var assemblies = new List<Assembly>(base.AndroidViewAssemblies)
        {
          typeof(NavigationView).Assembly,
          typeof(MvxRecyclerView).Assembly
        };
        return assemblies;
      }
    }

    protected override IEnumerable<Assembly> ValueConverterAssemblies
    {
      get
      {
        // Adds the business-layer assembly that holds DateValueConverter, so the scan finds its
        // converters.
        var assemblies = new List<Assembly>(base.ValueConverterAssemblies)
        {
          typeof(DateValueConverter).Assembly
        };
        return assemblies;
      }
    }

    protected override void FillValueConverters(IMvxValueConverterRegistry registry)
    {
      base.FillValueConverters(registry);

      // This runs after the base registration, and AddOrOverwrite replaces any converter already
      // registered as GetString. IMvxAndroidGlobals must be resolvable at this point.
      registry.AddOrOverwrite("GetString", new GetStringValueConverter(Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>()));
    }
    
    protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
    {
      base.InitializeFirstChance(iocProvider);

      // The base first-chance set-up runs before the shared one, which receives this assembly's
      // creatable types.
      setupShared.InitializeFirstChance(CreatableTypes());
    }
    protected override void InitializeLastChance(IMvxIoCProvider iocProvider)
    {
      setupShared.InitializeLastChance();
      // Adds the ImageView Tint binding once the target binding registry is registered. If
      // resolving it still fails, nothing is added.
      Mvx.IoCProvider.CallbackWhenRegistered<IMvxTargetBindingFactoryRegistry>(() =>
      {
        if (!Mvx.IoCProvider.TryResolve(out IMvxTargetBindingFactoryRegistry registry))
        {
          return;
        }

        registry.RegisterFactory(new MvxCustomBindingFactory<global::Android.Widget.ImageView>("Tint", view => new MvxImageViewColorFilterBinding(view)));
      });
      
      base.InitializeLastChance(iocProvider);
      // Runs after the base last-chance step. The cloud message service is resolved only ten
      // seconds later, on a background thread.
      SetupNotificationHandling();
    }
    protected override IMvxAndroidViewPresenter CreateViewPresenter()
    {
      var presenter = new SelnotorPresenter(AndroidViewAssemblies);
      // Registered as a singleton so that any code resolving IMvxAndroidViewPresenter gets this
      // same instance.
      Mvx.IoCProvider.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
      return presenter;
    }

    protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
    {
      base.FillTargetFactories(registry);

      MvxPreferenceSetupHelper.FillTargetFactories(registry);
    }

    private void SetupNotificationHandling()
    {
      System.Threading.Tasks.Task.Run(async () =>
      {
        // Nothing awaits this task, so an exception thrown inside it never reaches the caller of
        // InitializeLastChance.
        await System.Threading.Tasks.Task.Delay(System.TimeSpan.FromSeconds(10));
        var notificationHub = MvvmCross.Mvx.IoCProvider.Resolve<Selnotor.DataModels.Services.ICloudMessageService>();
        notificationHub.Initialize();
        notificationHub.RefreshDeviceRegistration();

        notificationHub.MessageReceived += (sender, message) =>
        {
          var service = MvvmCross.Mvx.IoCProvider.Resolve<Selnotor.DataModels.Services.ISyncService>();
          // Every received message queues a new AmendmentsSyncTask, whatever its type. Only the
          // notification below is filtered.
          var syncTask = MvvmCross.Mvx.IoCProvider.IoCConstruct<AmendmentsSyncTask>();
          service.AddTask(syncTask);
          
          //Display notificaiton
          var notificationService = MvvmCross.Mvx.IoCProvider.Resolve<Selnotor.DataModels.Services.IPlatformTasksService>();
          if (message.MessageType == Selnotor.DataModels.CloudMessageType.Amendment && !string.IsNullOrEmpty(message.Body))
          {
            notificationService.DisplayNotification(message);
          }
        };
      });
    }

    protected override IMvxViewsContainer InitializeViewLookup(IDictionary<Type, Type> viewModelViewLookup, IMvxIoCProvider iocProvider)
    {
      return base.InitializeViewLookup(viewModelViewLookup, iocProvider);
    }
  }
}
