// Stand-in for MvvmCross's Android views and presenter (not served here): activities and fragments
// that hold a view model and bind their layouts to it, the splash screen that runs setup and the app
// start, the drawer toggle, and the presenter that shows activities by intent and fragments in their
// host activity's container.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.Preference;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Plugin.PictureChooser;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>
    /// An activity bound to a view model: on create it makes sure setup has run, takes the view model of
    /// the request that started it (or loads the one its type names) and binds the layouts it inflates.
    /// </summary>
    public class MvxActivity : AppCompatActivity, IMvxBindingContextOwner
    {
        private LayoutInflater bindingInflater;
        private IMvxViewModel viewModel;

        public MvxActivity()
        {
            BindingContext = new MvxAndroidBindingContext(() => this);
        }

        public MvxActivity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            BindingContext = new MvxAndroidBindingContext(() => this);
        }

        public IMvxBindingContext BindingContext { get; set; }

        public IMvxViewModel ViewModel
        {
            get => viewModel;
            set
            {
                viewModel = value;
                BindingContext.DataContext = value;
                OnViewModelSet();
            }
        }

        public override LayoutInflater LayoutInflater => bindingInflater ??= ((MvxAndroidBindingContext)BindingContext).CreateInflater();

        protected virtual Type ViewModelType => null;

        protected virtual void OnViewModelSet()
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            if (this is not MvxSplashScreenActivity) MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).EnsureInitialized();
            base.OnCreate(bundle);
            Monitor?.OnCreated(this);
            if (ViewModel == null && ViewModelType != null) ViewModel = Presenter?.ViewModelFor(this) ?? Load(new MvxViewModelRequest(ViewModelType));
        }

        protected override void OnStart()
        {
            base.OnStart();
            Presenter?.ShowWaitingFragments(this);
        }

        protected override void OnResume()
        {
            base.OnResume();
            Monitor?.OnResumed(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Monitor?.OnDestroyed(this);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            MvxIntentResultSink.OnResult(requestCode, resultCode, data);
        }

        internal static IMvxViewModel Load(MvxViewModelRequest request) =>
            Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null).GetAwaiter().GetResult();

        private static MvxAndroidLifetimeMonitor Monitor => Mvx.IoCProvider.TryResolve(out MvxAndroidLifetimeMonitor monitor) ? monitor : null;

        private static MvxAndroidViewPresenter Presenter => Mvx.IoCProvider.TryResolve(out IMvxAndroidViewPresenter presenter) ? presenter as MvxAndroidViewPresenter : null;
    }

    public class MvxActivity<TViewModel> : MvxActivity where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        protected override Type ViewModelType => typeof(TViewModel);
    }

    /// <summary>Shows its layout, runs the setup off the UI thread once it is resumed, then starts the app on the UI thread.</summary>
    public class MvxSplashScreenActivity : MvxActivity
    {
        private readonly int resourceId;

        public MvxSplashScreenActivity(int resourceId) => this.resourceId = resourceId;

        /// <summary>Completes when the app start has navigated to the first view model.</summary>
        public Task Started { get; private set; } = Task.CompletedTask;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(resourceId);
        }

        protected override void OnResume()
        {
            base.OnResume();
            var started = new TaskCompletionSource<bool>();
            Started = started.Task;
            var setup = MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext);
            Task.Run(setup.EnsureInitialized).ContinueWith(init => RunOnUiThread(async () =>
            {
                try
                {
                    if (init.IsFaulted) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(init.Exception.InnerException).Throw();
                    await Mvx.IoCProvider.Resolve<IMvxAppStart>().StartAsync();
                    started.SetResult(true);
                }
                catch (Exception e)
                {
                    started.SetException(e);
                }
            }));
        }
    }
}

namespace MvvmCross.Platforms.Android.Views.Fragments
{
    public interface IMvxFragmentView : IMvxBindingContextOwner
    {
        IMvxViewModel ViewModel { get; set; }
    }

    public class MvxFragment : Fragment, IMvxFragmentView
    {
        private IMvxViewModel viewModel;

        public MvxFragment()
        {
            BindingContext = new MvxAndroidBindingContext(() => Activity);
        }

        public IMvxBindingContext BindingContext { get; set; }

        public IMvxViewModel ViewModel
        {
            get => viewModel;
            set
            {
                viewModel = value;
                BindingContext.DataContext = value;
                OnViewModelSet();
            }
        }

        public virtual void OnViewModelSet()
        {
        }
    }

    public class MvxFragment<TViewModel> : MvxFragment where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }

    public abstract class MvxPreferenceFragment<TViewModel> : PreferenceFragmentCompat, IMvxFragmentView where TViewModel : class, IMvxViewModel
    {
        private TViewModel viewModel;

        protected MvxPreferenceFragment()
        {
            BindingContext = new MvxAndroidBindingContext(() => Activity);
        }

        public IMvxBindingContext BindingContext { get; set; }

        public TViewModel ViewModel
        {
            get => viewModel;
            set
            {
                viewModel = value;
                BindingContext.DataContext = value;
                OnViewModelSet();
            }
        }

        IMvxViewModel IMvxFragmentView.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }

        public virtual void OnViewModelSet()
        {
        }
    }
}

namespace MvvmCross.Platforms.Android.Views.AppCompat
{
    public sealed class ActionBarDrawerEventArgs : EventArgs
    {
        public ActionBarDrawerEventArgs(View drawerView) => DrawerView = drawerView;
        public View DrawerView { get; }
    }

    /// <summary>A drawer toggle that raises events when the drawer opens or closes.</summary>
    public class MvxActionBarDrawerToggle : ActionBarDrawerToggle
    {
        public MvxActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
            : base(activity, drawerLayout, openDrawerContentDescRes, closeDrawerContentDescRes)
        {
        }

        /// <summary>
        /// Only opening and closing are reported here; MvvmCross's toggle also raises events for
        /// the drawer's slide and for changes to its state.
        /// </summary>
        public event EventHandler<ActionBarDrawerEventArgs> DrawerOpened;
        public event EventHandler<ActionBarDrawerEventArgs> DrawerClosed;

        public override void OnDrawerOpened(View drawerView)
        {
            base.OnDrawerOpened(drawerView);
            DrawerOpened?.Invoke(this, new ActionBarDrawerEventArgs(drawerView));
        }

        public override void OnDrawerClosed(View drawerView)
        {
            base.OnDrawerClosed(drawerView);
            DrawerClosed?.Invoke(this, new ActionBarDrawerEventArgs(drawerView));
        }
    }
}

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxActivityPresentationAttribute : Attribute
    {
    }

    /// <summary>Shows the fragment in a container of the activity that presents the host view model.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MvxFragmentPresentationAttribute : Attribute
    {
        /// <summary>
        /// Here the default of 0 names no container; in MvvmCross the default fragmentContentId is
        /// the activity's content view (Android.Resource.Id.Content).
        /// </summary>
        public MvxFragmentPresentationAttribute(Type activityHostViewModelType = null, int fragmentContentId = 0, bool addToBackStack = false)
        {
            ActivityHostViewModelType = activityHostViewModelType;
            FragmentContentId = fragmentContentId;
            AddToBackStack = addToBackStack;
        }

        public Type ActivityHostViewModelType { get; }
        public int FragmentContentId { get; }
        public bool AddToBackStack { get; }
    }
}

namespace MvvmCross.Platforms.Android.Presenters
{
    using MvvmCross.Platforms.Android.Views;
    using MvvmCross.Platforms.Android.Views.Fragments;

    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }

    /// <summary>
    /// Shows a view model's view: an activity is started by an intent that carries the request; a
    /// fragment (MvxFragmentPresentation) replaces the content of its container in the host activity,
    /// which is shown first when it is not the top activity.
    /// </summary>
    public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
    {
        public const string RequestKey = "MvxLaunchData";
        private readonly Dictionary<string, MvxViewModelRequest> requests = new Dictionary<string, MvxViewModelRequest>();
        private readonly List<(Type View, MvxFragmentPresentationAttribute Attribute, MvxViewModelRequest Request)> waitingFragments = new List<(Type, MvxFragmentPresentationAttribute, MvxViewModelRequest)>();

        /// <summary>
        /// The assemblies are ignored here, whereas MvvmCross's presenter keeps them to look up the
        /// views it can show.
        /// </summary>
        public MvxAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        {
        }

        protected Activity CurrentActivity => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

        public virtual Task<bool> Show(MvxViewModelRequest request)
        {
            var viewType = Mvx.IoCProvider.Resolve<IMvxViewsContainer>().GetViewType(request.ViewModelType);
            var fragment = viewType.GetCustomAttribute<MvxFragmentPresentationAttribute>();
            return Task.FromResult(fragment != null ? ShowFragment(viewType, fragment, request) : ShowActivity(viewType, request));
        }

        public virtual Task<bool> Close(IMvxViewModel viewModel)
        {
            var monitor = Mvx.IoCProvider.Resolve<MvxAndroidLifetimeMonitor>();
            foreach (var activity in monitor.Activities)
            {
                if (activity is MvxActivity mvxActivity && mvxActivity.ViewModel == viewModel)
                {
                    activity.Finish();
                    return Task.FromResult(true);
                }

                var fragments = (activity as FragmentActivity)?.SupportFragmentManager;
                var fragment = fragments?.Fragments.FirstOrDefault(f => (f as IMvxFragmentView)?.ViewModel == viewModel);
                if (fragment != null)
                {
                    if (!fragments.PopBackStackImmediate()) fragments.BeginTransaction().Remove(fragment).Commit();
                    return Task.FromResult(true);
                }
            }

            return Task.FromResult(false);
        }

        protected virtual bool ShowActivity(Type viewType, MvxViewModelRequest request)
        {
            // The request stays in this presenter's memory under a fresh key, and only that key
            // goes into the intent; MvvmCross serializes the request itself into the MvxLaunchData
            // extra. An activity that is recreated after its key has been removed therefore gets
            // null from ViewModelFor and loads a new request for its own view model type.
            var key = Guid.NewGuid().ToString("N");
            lock (requests) requests[key] = request;
            var activity = CurrentActivity;
            var intent = new Intent(activity ?? global::Android.App.Application.Context, viewType).PutExtra(RequestKey, key);
            if (activity == null)
            {
                intent.AddFlags(ActivityFlags.NewTask);
                global::Android.App.Application.Context.StartActivity(intent);
            }
            else
            {
                activity.StartActivity(intent);
            }

            return true;
        }

        protected virtual bool ShowFragment(Type viewType, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var host = CurrentActivity as MvxActivity;
            var hostShown = host?.ViewModel?.GetType() == attribute.ActivityHostViewModelType;
            if (!hostShown || host.ContentView == null)
            {
                lock (waitingFragments) waitingFragments.Add((viewType, attribute, request));
                if (!hostShown) ShowActivity(Mvx.IoCProvider.Resolve<IMvxViewsContainer>().GetViewType(attribute.ActivityHostViewModelType), new MvxViewModelRequest(attribute.ActivityHostViewModelType));
                return true;
            }

            var fragment = (Fragment)Activator.CreateInstance(viewType);
            ((IMvxFragmentView)fragment).ViewModel = MvxActivity.Load(request);
            var transaction = host.SupportFragmentManager.BeginTransaction().Replace(attribute.FragmentContentId, fragment, viewType.Name);
            if (attribute.AddToBackStack) transaction.AddToBackStack(viewType.Name);
            transaction.Commit();
            return true;
        }

        /// <summary>The view model of the request that started the activity, if it was started by this presenter.</summary>
        internal IMvxViewModel ViewModelFor(Activity activity)
        {
            var key = activity.Intent?.GetStringExtra(RequestKey);
            MvxViewModelRequest request = null;
            lock (requests)
            {
                if (key == null || !requests.Remove(key, out request)) return null;
            }

            return MvxActivity.Load(request);
        }

        /// <summary>Shows the fragments that waited for this activity.</summary>
        internal void ShowWaitingFragments(MvxActivity activity)
        {
            List<(Type View, MvxFragmentPresentationAttribute Attribute, MvxViewModelRequest Request)> ready;
            lock (waitingFragments)
            {
                ready = waitingFragments.Where(w => w.Attribute.ActivityHostViewModelType == activity.ViewModel?.GetType()).ToList();
                waitingFragments.RemoveAll(ready.Contains);
            }

            foreach (var waiting in ready) ShowFragment(waiting.View, waiting.Attribute, waiting.Request);
        }
    }
}
