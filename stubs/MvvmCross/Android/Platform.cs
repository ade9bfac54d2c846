// Stand-in for the Android platform part of MvvmCross (not served here): the Android setup and its
// singleton, the application class, globals, the top activity, the main thread, the navigation
// serializer, the picture chooser, the intent service and the view lookup.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using MvvmCross.Base;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Plugin.PictureChooser;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Newtonsoft.Json;

namespace MvvmCross.Platforms.Android
{
    /// <summary>
    /// MvvmCross's own interface also has an ExecutableNamespace property, which this stub leaves
    /// out.
    /// </summary>
    public interface IMvxAndroidGlobals
    {
        Assembly ExecutableAssembly { get; }
        Context ApplicationContext { get; }
    }

    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }

    /// <summary>Keeps the activities that are alive; the top one is the last created or resumed.</summary>
    public sealed class MvxAndroidLifetimeMonitor : IMvxAndroidCurrentTopActivity
    {
        /// <summary>
        /// No lifetime events are raised here, unlike MvvmCross's monitor, which reports the app's
        /// lifetime changes; this class keeps only the list of activities and the top one.
        /// </summary>
        private readonly List<Activity> activities = new List<Activity>();
        private Activity top;

        public Activity Activity => top;

        public IReadOnlyList<Activity> Activities
        {
            get
            {
                lock (activities) return activities.ToList();
            }
        }

        public void OnCreated(Activity activity)
        {
            lock (activities) activities.Add(activity);
            top = activity;
        }

        public void OnResumed(Activity activity) => top = activity;

        public void OnDestroyed(Activity activity)
        {
            lock (activities)
            {
                activities.Remove(activity);
                if (top == activity) top = activities.LastOrDefault(a => !a.IsFinishing);
            }
        }
    }

    internal sealed class MvxAndroidGlobals : IMvxAndroidGlobals
    {
        public MvxAndroidGlobals(Context applicationContext, Assembly executableAssembly)
        {
            ApplicationContext = applicationContext;
            ExecutableAssembly = executableAssembly;
        }

        public Assembly ExecutableAssembly { get; }
        public Context ApplicationContext { get; }
    }

    /// <summary>Runs actions on the phone's UI thread.</summary>
    internal sealed class MvxAndroidMainThreadDispatcher : IMvxMainThreadDispatcher
    {
        public bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            // A masked exception is dropped here without any trace, whereas MvvmCross's dispatcher
            // logs it as a warning.
            global::Android.Host.UiThread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception) when (maskExceptions)
                {
                }
            });
            return true;
        }
    }
}

namespace MvvmCross.Platforms.Android.Core
{
    /// <summary>
    /// The Android setup: Initialize (run once through the singleton) registers the platform services in
    /// the first chance, the view lookup, the converters, runs App.Initialize, then in the last chance
    /// the binding target factories; the app start follows from the splash screen.
    /// </summary>
    public abstract class MvxAndroidSetup : MvxSetup
    {
        public Context ApplicationContext { get; private set; }

        public virtual void PlatformInitialize(Context applicationContext) => ApplicationContext = applicationContext;

        protected virtual IEnumerable<Assembly> AndroidViewAssemblies => new[] { GetType().Assembly, typeof(MvxActivity).Assembly, typeof(global::Android.Views.View).Assembly };

        protected abstract override IMvxAndroidViewPresenter CreateViewPresenter();

        protected override IMvxMainThreadDispatcher CreateMainThreadDispatcher() => new MvxAndroidMainThreadDispatcher();

        protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
        {
            iocProvider.RegisterSingleton<IMvxAndroidGlobals>(new MvxAndroidGlobals(ApplicationContext, GetType().Assembly));
            var monitor = new MvxAndroidLifetimeMonitor();
            iocProvider.RegisterSingleton<IMvxAndroidCurrentTopActivity>(monitor);
            iocProvider.RegisterSingleton(monitor);
            iocProvider.RegisterSingleton<IMvxNavigationSerializer>(new MvxJsonNavigationSerializer());
            iocProvider.RegisterSingleton<IMvxPictureChooserTask>(new MvxPictureChooserTask());
            InitializeViewLookup(FindViews(), iocProvider);
            base.InitializeFirstChance(iocProvider);
        }

        protected override void InitializeLastChance(IMvxIoCProvider iocProvider)
        {
            var registry = new MvxTargetBindingFactoryRegistry();
            FillTargetFactories(registry);
            iocProvider.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(registry);
            base.InitializeLastChance(iocProvider);
        }

        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
        }

        protected virtual IMvxViewsContainer InitializeViewLookup(IDictionary<Type, Type> viewModelViewLookup, IMvxIoCProvider iocProvider)
        {
            var container = new MvxViewsContainer();
            foreach (var pair in viewModelViewLookup) container.Add(pair.Key, pair.Value);
            iocProvider.RegisterSingleton<IMvxViewsContainer>(container);
            return container;
        }

        /// <summary>Each view class of the view assemblies, by the view model named in its MvxActivity&lt;T&gt;, MvxFragment&lt;T&gt; or MvxPreferenceFragment&lt;T&gt; base.</summary>
        private IDictionary<Type, Type> FindViews()
        {
            var bases = new[] { typeof(MvxActivity<>), typeof(MvxFragment<>), typeof(MvxPreferenceFragment<>) };
            var lookup = new Dictionary<Type, Type>();
            // A view model is paired with a view here only through one of the three generic bases;
            // MvvmCross's lookup also pairs them by name, such as a FirstView with a
            // FirstViewModel.
            foreach (var type in AndroidViewAssemblies.Distinct().SelectMany(a => a.GetTypes()).Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition))
            {
                for (var b = type.BaseType; b != null; b = b.BaseType)
                {
                    if (b.IsGenericType && bases.Contains(b.GetGenericTypeDefinition()))
                    {
                        lookup[b.GetGenericArguments()[0]] = type;
                        break;
                    }
                }
            }

            return lookup;
        }
    }

    public abstract class MvxAndroidSetup<TApplication> : MvxAndroidSetup where TApplication : class, IMvxApplication
    {
        protected override IMvxApplication CreateApp(IMvxIoCProvider iocProvider) => iocProvider.IoCConstruct<TApplication>();
    }

    /// <summary>The one setup of the application, made from the setup type it registered; initialized once.</summary>
    public sealed class MvxAndroidSetupSingleton
    {
        private static readonly object Sync = new object();
        private static Type setupType;
        private static MvxAndroidSetupSingleton instance;
        private readonly object initSync = new object();
        private bool initialized;

        private MvxAndroidSetupSingleton(MvxAndroidSetup setup) => Setup = setup;

        public MvxAndroidSetup Setup { get; }

        public static void RegisterSetupType<TSetup>() where TSetup : MvxAndroidSetup => setupType = typeof(TSetup);

        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
        {
            lock (Sync)
            {
                if (instance == null || instance.Setup.ApplicationContext != applicationContext.ApplicationContext)
                {
                    var setup = (MvxAndroidSetup)Activator.CreateInstance(setupType ?? throw new InvalidOperationException("No setup type registered by the application"));
                    setup.PlatformInitialize(applicationContext.ApplicationContext);
                    instance = new MvxAndroidSetupSingleton(setup);
                }

                return instance;
            }
        }

        public void EnsureInitialized()
        {
            lock (initSync)
            {
                if (initialized) return;
                Setup.Initialize();
                initialized = true;
            }
        }
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>The application: it names the setup that starts MvvmCross in this process.</summary>
    public abstract class MvxAndroidApplication<TMvxAndroidSetup, TApplication> : global::Android.App.Application
        where TMvxAndroidSetup : Core.MvxAndroidSetup<TApplication>
        where TApplication : class, IMvxApplication
    {
        protected MvxAndroidApplication() => Core.MvxAndroidSetupSingleton.RegisterSetupType<TMvxAndroidSetup>();

        protected MvxAndroidApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) =>
            Core.MvxAndroidSetupSingleton.RegisterSetupType<TMvxAndroidSetup>();
    }
}

namespace MvvmCross.Platforms.Android.Services
{
    /// <summary>An intent service that makes sure MvvmCross is set up before it handles an intent.</summary>
    public abstract class MvxIntentService : IntentService
    {
        protected MvxIntentService(string name) : base(name)
        {
        }

        protected override void OnHandleIntent(Intent intent) =>
            Core.MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).EnsureInitialized();
    }
}

namespace MvvmCross.ViewModels
{
    public interface IMvxTextSerializer
    {
        string SerializeObject(object toSerialise);
        T DeserializeObject<T>(string inputText);
    }

    public interface IMvxNavigationSerializer
    {
        IMvxTextSerializer Serializer { get; }
    }

    /// <summary>View model requests as JSON (Json.NET), e.g. to pass one in an intent.</summary>
    public sealed class MvxJsonNavigationSerializer : IMvxNavigationSerializer, IMvxTextSerializer
    {
        public IMvxTextSerializer Serializer => this;
        public string SerializeObject(object toSerialise) => JsonConvert.SerializeObject(toSerialise);
        public T DeserializeObject<T>(string inputText) => JsonConvert.DeserializeObject<T>(inputText);
    }
}

namespace MvvmCross.Views
{
    public interface IMvxViewsContainer
    {
        void Add(Type viewModelType, Type viewType);
        Type GetViewType(Type viewModelType);
    }

    public sealed class MvxViewsContainer : IMvxViewsContainer
    {
        private readonly Dictionary<Type, Type> views = new Dictionary<Type, Type>();

        public void Add(Type viewModelType, Type viewType) => views[viewModelType] = viewType;

        public Type GetViewType(Type viewModelType) =>
            views.TryGetValue(viewModelType, out var view) ? view : throw new KeyNotFoundException("No view for " + viewModelType.Name);
    }
}

namespace MvvmCross.Base
{
    public static class MvxPropertyNameExtensions
    {
        /// <summary>
        /// This stub reads only the member name, so a body that is not a member access fails the
        /// cast with InvalidCastException, and fields pass too; MvvmCross checks the expression and
        /// throws ArgumentException for anything but an instance property of the target.
        /// </summary>
        public static string GetPropertyNameFromExpression<TTarget, TValue>(this TTarget target, Expression<Func<TValue>> expression) =>
            ((MemberExpression)expression.Body).Member.Name;
    }
}

namespace MvvmCross.IoC
{
    /// <summary>Named by the app's linker hints only.</summary>
    public class MvxPropertyInjector
    {
    }
}

namespace MvvmCross.Plugin.PictureChooser
{
    /// <summary>
    /// Asks the phone for a picture (an ACTION_GET_CONTENT intent for result); the chosen image is
    /// scaled to the largest side given and handed over as JPEG of the quality given.
    /// </summary>
    public sealed class MvxPictureChooserTask : IMvxPictureChooserTask
    {
        public const int RequestCode = 30;

        public void ChoosePictureFromLibrary(int maxPixelDimension, int percentQuality, Action<Stream> pictureAvailable, Action assumeCancelled)
        {
            var activity = Mvx.IoCProvider.Resolve<Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity;
            MvxIntentResultSink.Expect(RequestCode, (result, data) =>
            {
                var bitmap = result == Result.Ok && data?.Data != null ? BitmapFactory.DecodeFile(AndroidX.Core.Content.FileProvider.GetPath(data.Data)) : null;
                if (bitmap == null)
                {
                    assumeCancelled();
                    return;
                }

                var scale = Math.Min(1d, (double)maxPixelDimension / Math.Max(bitmap.Width, bitmap.Height));
                var scaled = Bitmap.CreateScaledBitmap(bitmap, Math.Max(1, (int)(bitmap.Width * scale)), Math.Max(1, (int)(bitmap.Height * scale)), true);
                var stream = new MemoryStream();
                scaled.Compress(Bitmap.CompressFormat.Jpeg, percentQuality, stream);
                stream.Position = 0;
                pictureAvailable(stream);
            });
            activity.StartActivityForResult(new Intent(Intent.ActionGetContent).SetType("image/*"), RequestCode);
        }
    }

    /// <summary>Activity results for requests MvvmCross made, handed on from MvxActivity.</summary>
    public static class MvxIntentResultSink
    {
        /// <summary>
        /// Each request code has only one waiting handler, and a later Expect replaces an earlier
        /// one; MvvmCross's sink instead raises a Result event that every subscriber sees.
        /// </summary>
        private static readonly Dictionary<int, Action<Result, Intent>> Waiting = new Dictionary<int, Action<Result, Intent>>();

        public static void Expect(int requestCode, Action<Result, Intent> handler)
        {
            lock (Waiting) Waiting[requestCode] = handler;
        }

        public static void OnResult(int requestCode, Result resultCode, Intent data)
        {
            Action<Result, Intent> handler;
            lock (Waiting)
            {
                if (!Waiting.Remove(requestCode, out handler)) return;
            }

            handler(resultCode, data);
        }
    }
}
