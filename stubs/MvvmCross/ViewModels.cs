// Stand-in for MvvmCross view models (not served here): property change notification raised on the
// main thread, the view model lifecycle (Init, ReloadState, Start, Prepare, Prepare(parameter),
// Initialize) run by the loader, bundles of string values, and view model requests.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Base;

namespace MvvmCross.ViewModels
{
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
            => RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);

        /// <summary>
        /// The returned task is already complete even when the event is queued for the main thread.
        /// In MvvmCross the task completes once the event has been raised there.
        /// </summary>
        public Task RaisePropertyChanged(string propertyName)
        {
            InvokeOnMainThread(() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)));
            return Task.CompletedTask;
        }

        protected void InvokeOnMainThread(Action action, bool maskExceptions = true) => MvxMainThread.Run(action, maskExceptions);
    }

    /// <summary>
    /// This stub has only three lifecycle members. The MvvmCross view model also has view lifecycle
    /// calls, state saving and reloading, and an InitializeTask.
    /// </summary>
    public interface IMvxViewModel : INotifyPropertyChanged
    {
        void Start();
        void Prepare();
        Task Initialize();
    }

    public interface IMvxViewModel<in TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void Start()
        {
        }

        public virtual void Prepare()
        {
        }

        public virtual Task Initialize() => Task.CompletedTask;
    }

    public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle(IDictionary<string, string> data = null)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; }

        /// <summary>The public properties of an object, as strings.</summary>
        public static MvxBundle From(object values)
            => new MvxBundle(values?.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .ToDictionary(p => p.Name, p => System.Convert.ToString(p.GetValue(values), CultureInfo.InvariantCulture)));

        /// <summary>A new <paramref name="type"/> with the properties the bundle holds.</summary>
        public object Read(Type type)
        {
            var result = Activator.CreateInstance(type);
            foreach (var property in type.GetProperties().Where(p => p.CanWrite && Data.ContainsKey(p.Name)))
            {
                property.SetValue(result, ToValue(Data[property.Name], property.PropertyType));
            }
            return result;
        }

        internal static object ToValue(string text, Type type)
            => text == null ? null : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
    }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest()
        {
        }

        public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterBundle = null, IMvxBundle presentationBundle = null)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterBundle?.Data;
            PresentationValues = presentationBundle?.Data;
        }

        public Type ViewModelType { get; set; }

        public IDictionary<string, string> ParameterValues { get; set; }

        public IDictionary<string, string> PresentationValues { get; set; }
    }

    public class MvxViewModelRequest<TViewModel> : MvxViewModelRequest where TViewModel : IMvxViewModel
    {
        public MvxViewModelRequest(IMvxBundle parameterBundle = null, IMvxBundle presentationBundle = null)
            : base(typeof(TViewModel), parameterBundle, presentationBundle)
        {
        }
    }

    /// <summary>A request for a view model that is already loaded.</summary>
    public class MvxViewModelInstanceRequest : MvxViewModelRequest
    {
        public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance)
            : base(viewModelInstance.GetType())
        {
            ViewModelInstance = viewModelInstance;
        }

        public IMvxViewModel ViewModelInstance { get; }
    }

    public interface IMvxViewModelLoader
    {
        /// <param name="prepareWithParameter">Hands the navigation parameter to Prepare(parameter).</param>
        Task<IMvxViewModel> LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState, Action<IMvxViewModel> prepareWithParameter = null);
    }

    /// <summary>
    /// Builds a view model through the IoC container and runs its lifecycle: public Init methods with
    /// their arguments taken from the request's parameter values, ReloadState with the saved state,
    /// Start, Prepare, Prepare(parameter) and Initialize.
    /// </summary>
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        public async Task<IMvxViewModel> LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState, Action<IMvxViewModel> prepareWithParameter = null)
        {
            if (request is MvxViewModelInstanceRequest instanceRequest)
            {
                return instanceRequest.ViewModelInstance;
            }
            var viewModel = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(request.ViewModelType);
            var parameters = new MvxBundle(request.ParameterValues);
            foreach (var init in Methods(viewModel, "Init"))
            {
                init.Invoke(viewModel, init.GetParameters()
                    .Select(p => parameters.Data.TryGetValue(p.Name, out var value) ? MvxBundle.ToValue(value, p.ParameterType) : null)
                    .ToArray());
            }
            if (savedState != null)
            {
                foreach (var reload in Methods(viewModel, "ReloadState").Where(m => m.GetParameters().Length == 1))
                {
                    reload.Invoke(viewModel, new[] { new MvxBundle(savedState.Data).Read(reload.GetParameters()[0].ParameterType) });
                }
            }
            viewModel.Start();
            viewModel.Prepare();
            prepareWithParameter?.Invoke(viewModel);
            // Initialize is awaited here before the view model is returned. In MvvmCross loading
            // is synchronous, and Initialize runs as the view model's InitializeTask without being
            // awaited.
            await viewModel.Initialize();
            return viewModel;
        }

        /// <summary>The view model's state, from its SaveState method, as a bundle.</summary>
        public static IMvxBundle SaveState(IMvxViewModel viewModel)
            => MvxBundle.From(Methods(viewModel, "SaveState").FirstOrDefault(m => m.GetParameters().Length == 0)?.Invoke(viewModel, null));

        private static IEnumerable<MethodInfo> Methods(IMvxViewModel viewModel, string name)
            => viewModel.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == name)
                .GroupBy(m => m.ToString()).Select(g => g.First());
    }
}
