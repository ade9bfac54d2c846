// Stand-in for MvvmCross (not served here): the IoC container and the type-registration helpers
// that the app and its modules call through Mvx.IoCProvider.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        /// <summary>
        /// In this stub the provider is created up front and the property can be set. In MvvmCross
        /// the property is read-only and holds a provider only after setup has created it.
        /// </summary>
        public static IMvxIoCProvider IoCProvider { get; set; } = new MvxIoCProvider();
    }
}

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        bool TryResolve<T>(out T resolved) where T : class;
        bool TryResolve(Type type, out object resolved);
        void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class;
        void RegisterSingleton(Type type, object instance);
        void RegisterType(Type interfaceType, Type implementationType);
        void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);
        void CallbackWhenRegistered<T>(Action action);
    }

    /// <summary>
    /// Singletons (given or built lazily on first resolve), dynamic registrations built anew on each
    /// resolve, and construction through the public constructor with the fewest parameters, each
    /// parameter resolved. A later registration of a type replaces an earlier one.
    /// </summary>
    public class MvxIoCProvider : IMvxIoCProvider
    {
        private readonly Dictionary<Type, Func<object>> resolvers = new Dictionary<Type, Func<object>>();
        private readonly Dictionary<Type, List<Action>> callbacks = new Dictionary<Type, List<Action>>();
        private readonly object sync = new object();

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (TryResolve(type, out var resolved))
            {
                return resolved;
            }
            // This stub throws InvalidOperationException, where MvvmCross throws its own
            // MvxIoCResolveException.
            throw new InvalidOperationException($"Failed to resolve type {type.FullName}");
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            var found = TryResolve(typeof(T), out var value);
            resolved = (T)value;
            return found;
        }

        public bool TryResolve(Type type, out object resolved)
        {
            Func<object> resolver;
            lock (sync)
            {
                resolvers.TryGetValue(type, out resolver);
            }
            resolved = resolver?.Invoke();
            return resolver != null;
        }

        public void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
            => RegisterSingleton(typeof(TInterface), instance);

        public void RegisterSingleton(Type type, object instance) => Register(type, () => instance);

        public void RegisterType(Type interfaceType, Type implementationType)
            => Register(interfaceType, () => IoCConstruct(implementationType));

        public void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => RegisterSingleton(typeof(TInterface), IoCConstruct(typeof(TType)));

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        public object IoCConstruct(Type type)
        {
            // This picks the public constructor with the fewest parameters, so a parameterless one
            // wins. MvvmCross picks the one with the most parameters, so a type with several
            // constructors is built differently here.
            var constructor = type.GetConstructors().OrderBy(c => c.GetParameters().Length).FirstOrDefault()
                ?? throw new InvalidOperationException($"No public constructor on {type.FullName}");
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(arguments);
        }

        public void CallbackWhenRegistered<T>(Action action)
        {
            lock (sync)
            {
                if (!resolvers.ContainsKey(typeof(T)))
                {
                    if (!callbacks.TryGetValue(typeof(T), out var list))
                    {
                        callbacks[typeof(T)] = list = new List<Action>();
                    }
                    list.Add(action);
                    return;
                }
            }
            action();
        }

        /// <summary>One shared instance, built on first use.</summary>
        internal static Func<object> Lazy(Func<object> create)
        {
            var lazy = new Lazy<object>(create, true);
            return () => lazy.Value;
        }

        internal void Register(Type type, Func<object> resolver)
        {
            List<Action> waiting;
            lock (sync)
            {
                resolvers[type] = resolver;
                callbacks.Remove(type, out waiting);
            }
            waiting?.ForEach(action => action());
        }
    }

    public class ServiceTypeAndImplementationTypePair
    {
        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ServiceTypes = serviceTypes;
            ImplementationType = implementationType;
        }

        public List<Type> ServiceTypes { get; }
        public Type ImplementationType { get; }
    }

    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
            => assembly.GetTypes().Where(t => !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters
                                              && t.GetConstructors().Any());

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string postfix)
            => types.Where(t => t.Name.EndsWith(postfix, StringComparison.Ordinal));

        public static IEnumerable<Type> Inherits<TBase>(this IEnumerable<Type> types)
            => types.Where(t => typeof(TBase).IsAssignableFrom(t));

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
            => types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));

        /// <summary>Each type becomes one lazy singleton, shared by all of its interfaces.</summary>
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            var provider = (MvxIoCProvider)Mvx.IoCProvider;
            foreach (var pair in pairs)
            {
                var implementation = pair.ImplementationType;
                var shared = MvxIoCProvider.Lazy(() => provider.IoCConstruct(implementation));
                foreach (var serviceType in pair.ServiceTypes)
                {
                    provider.Register(serviceType, shared);
                }
            }
        }

        public static void RegisterAsDynamic(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs)
            {
                foreach (var serviceType in pair.ServiceTypes)
                {
                    Mvx.IoCProvider.RegisterType(serviceType, pair.ImplementationType);
                }
            }
        }
    }
}
