// Stand-in for MvvmCross setup (not served here): the platform-neutral start of an app. The host's
// setup derives from it; Initialize registers the framework services, the platform's first-chance
// services, the value converters and the app, runs App.Initialize, then the last-chance step.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using MvvmCross.Base;
using MvvmCross.Converters;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Converters
{
    public interface IMvxValueConverterRegistry
    {
        void AddOrOverwrite(string name, IMvxValueConverter converter);
        IMvxValueConverter Find(string name);
    }

    public class MvxValueConverterRegistry : IMvxValueConverterRegistry
    {
        private readonly Dictionary<string, IMvxValueConverter> converters = new Dictionary<string, IMvxValueConverter>();

        public void AddOrOverwrite(string name, IMvxValueConverter converter) => converters[name] = converter;

        public IMvxValueConverter Find(string name) => converters.TryGetValue(name, out var converter) ? converter : null;
    }
}

namespace MvvmCross.Core
{
    public abstract class MvxSetup
    {
        protected virtual ILoggerFactory CreateLogFactory() => new LoggerFactory();

        protected virtual ILoggerProvider CreateLogProvider() => null;

        /// <summary>The platform's presenter, which shows the view of a view model request.</summary>
        protected abstract IMvxViewPresenter CreateViewPresenter();

        protected abstract IMvxApplication CreateApp(IMvxIoCProvider iocProvider);

        /// <summary>The platform's main-thread dispatcher; none runs actions on the calling thread.</summary>
        protected virtual IMvxMainThreadDispatcher CreateMainThreadDispatcher() => null;

        /// <summary>The creatable types of the setup's own assembly.</summary>
        protected virtual IEnumerable<Type> CreatableTypes() => GetType().Assembly.CreatableTypes();

        /// <summary>Assemblies whose public value converters are registered by name, less an "Mvx" start and a "ValueConverter" or "Converter" ending.</summary>
        protected virtual IEnumerable<Assembly> ValueConverterAssemblies => new[] { typeof(Plugin.Visibility.MvxVisibilityValueConverter).Assembly, GetType().Assembly };

        protected virtual void InitializeFirstChance(IMvxIoCProvider iocProvider)
        {
        }

        protected virtual void InitializeLastChance(IMvxIoCProvider iocProvider)
        {
        }

        protected virtual void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            foreach (var type in ValueConverterAssemblies.SelectMany(a => a.GetExportedTypes()).Where(t => !t.IsAbstract).Inherits<IMvxValueConverter>())
            {
                registry.AddOrOverwrite(Regex.Replace(type.Name, "^Mvx|(Value)?Converter$", string.Empty), (IMvxValueConverter)Mvx.IoCProvider.IoCConstruct(type));
            }
        }

        public virtual void Initialize()
        {
            var ioc = Mvx.IoCProvider;
            ioc.RegisterSingleton(ioc);
            ioc.RegisterSingleton(CreateLogFactory());
            var logProvider = CreateLogProvider();
            if (logProvider != null)
            {
                ioc.RegisterSingleton(logProvider);
            }
            ioc.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            ioc.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
            var mainThread = CreateMainThreadDispatcher();
            if (mainThread != null)
            {
                ioc.RegisterSingleton(mainThread);
            }
            var presenter = CreateViewPresenter();
            ioc.RegisterSingleton(presenter);
            ioc.RegisterSingleton<IMvxViewDispatcher>(new MvxViewDispatcher(presenter, mainThread));
            ioc.ConstructAndRegisterSingleton<IMvxNavigationService, MvxNavigationService>();

            InitializeFirstChance(ioc);

            var converters = new MvxValueConverterRegistry();
            ioc.RegisterSingleton<IMvxValueConverterRegistry>(converters);
            FillValueConverters(converters);

            var app = CreateApp(ioc);
            ioc.RegisterSingleton(app);
            app.Initialize();

            InitializeLastChance(ioc);
        }
    }

    public abstract class MvxSetup<TApplication> : MvxSetup where TApplication : class, IMvxApplication
    {
        protected override IMvxApplication CreateApp(IMvxIoCProvider iocProvider) => iocProvider.IoCConstruct<TApplication>();
    }
}
