// Stand-in for MvvmCross navigation and application start (not served here): the navigation service
// loads the view model and hands a request for it to the view dispatcher, which passes it to the
// platform's view presenter on the main thread; the application registers its app start.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Views
{
    /// <summary>Implemented by the platform: shows the view of a request and closes a view model's view.</summary>
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);
        Task<bool> Close(IMvxViewModel viewModel);
    }

    public interface IMvxViewDispatcher : IMvxMainThreadDispatcher
    {
        Task<bool> ShowViewModel(MvxViewModelRequest request);
        Task<bool> Close(IMvxViewModel viewModel);
    }

    /// <summary>Hands requests to the presenter on the main thread, through the host's main-thread dispatcher if any.</summary>
    public class MvxViewDispatcher : IMvxViewDispatcher
    {
        private readonly IMvxViewPresenter presenter;
        private readonly IMvxMainThreadDispatcher mainThread;

        public MvxViewDispatcher(IMvxViewPresenter presenter, IMvxMainThreadDispatcher mainThread = null)
        {
            this.presenter = presenter;
            this.mainThread = mainThread;
        }

        public bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            if (mainThread != null)
            {
                return mainThread.RequestMainThreadAction(action, maskExceptions);
            }
            action();
            return true;
        }

        public Task<bool> ShowViewModel(MvxViewModelRequest request) => OnMainThread(() => presenter.Show(request));

        public Task<bool> Close(IMvxViewModel viewModel) => OnMainThread(() => presenter.Close(viewModel));

        private Task<bool> OnMainThread(Func<Task<bool>> call)
        {
            var result = new TaskCompletionSource<Task<bool>>();
            RequestMainThreadAction(() => result.SetResult(call()), false);
            return result.Task.Unwrap();
        }
    }
}

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel;

        Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null)
            where TViewModel : IMvxViewModel<TParameter>;

        Task<bool> Close(IMvxViewModel viewModel);
    }

    public class MvxNavigationService : IMvxNavigationService
    {
        private readonly IMvxViewModelLoader viewModelLoader;
        private readonly IMvxViewDispatcher viewDispatcher;

        /// <summary>
        /// This stub ignores the IoC provider argument, while the MvvmCross service keeps it.
        /// </summary>
        public MvxNavigationService(IMvxViewModelLoader viewModelLoader, IMvxViewDispatcher viewDispatcher, IMvxIoCProvider iocProvider)
        {
            this.viewModelLoader = viewModelLoader;
            this.viewDispatcher = viewDispatcher;
        }

        public Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel
            => Navigate(new MvxViewModelRequest<TViewModel>(null, presentationBundle), null);

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null)
            where TViewModel : IMvxViewModel<TParameter>
            => Navigate(new MvxViewModelRequest<TViewModel>(null, presentationBundle),
                viewModel => ((IMvxViewModel<TParameter>)viewModel).Prepare(param));

        public Task<bool> Close(IMvxViewModel viewModel) => viewDispatcher.Close(viewModel);

        /// <summary>
        /// This stub raises no navigation events, while the MvvmCross service raises WillNavigate
        /// and DidNavigate around showing the view.
        /// </summary>
        private async Task<bool> Navigate(MvxViewModelRequest request, Action<IMvxViewModel> prepareWithParameter)
        {
            var viewModel = await viewModelLoader.LoadViewModel(request, null, prepareWithParameter);
            return await viewDispatcher.ShowViewModel(new MvxViewModelInstanceRequest(viewModel)
            {
                ParameterValues = request.ParameterValues,
                PresentationValues = request.PresentationValues
            });
        }
    }
}

namespace MvvmCross.ViewModels
{
    public interface IMvxAppStart
    {
        Task StartAsync(object hint = null);
    }

    /// <summary>Navigates to the first view model once.</summary>
    public abstract class MvxAppStart : IMvxAppStart
    {
        private int started;

        protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            Application = application;
            NavigationService = navigationService;
        }

        protected IMvxApplication Application { get; }

        protected IMvxNavigationService NavigationService { get; }

        /// <summary>
        /// This runs NavigateToFirstViewModel at most once. The MvvmCross app start first runs the
        /// application's startup and passes the resulting hint on.
        /// </summary>
        public async Task StartAsync(object hint = null)
        {
            if (System.Threading.Interlocked.Exchange(ref started, 1) == 0)
            {
                await NavigateToFirstViewModel(hint);
            }
        }

        protected abstract Task NavigateToFirstViewModel(object hint = null);
    }

    /// <summary>
    /// This stub declares only Initialize, while the MvvmCross application interface also has
    /// startup and reset members.
    /// </summary>
    public interface IMvxApplication
    {
        void Initialize();
    }

    /// <summary>The app: registers its types in Initialize and names the app start.</summary>
    public abstract class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        protected IEnumerable<Type> CreatableTypes(Assembly assembly) => assembly.CreatableTypes();

        protected void RegisterAppStart(IMvxAppStart appStart) => Mvx.IoCProvider.RegisterSingleton(appStart);
    }
}
