/*
 * Sets up the application at startup. It registers this assembly's service types and the module
 * assemblies' types in the MvvmCross IoC container. It installs JSON defaults and an AutoMapper
 * mapper built from all discovered map creators, and registers AppStart as the route to the first
 * screen. It then turns change events from the database service, the two repositories and the user
 * service into messenger messages. Server sync is driven from user-state and network events
 * through a periodic timer, with syncTimer and lastSync shared between those handlers and the
 * timer callback. The static Log method keeps a bounded in-memory list of recent messages.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Selnotor.BusinessLayer.ApplicationMessages;
using Selnotor.BusinessLayer.Services.SyncTasks;
using Selnotor.BusinessLayer.ViewModels;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;
using Selnotor.DataCache;
using Selnotor.WebBackend;
using Selnotor.DataCache.RealmIO;

namespace Selnotor.BusinessLayer
{
    public class App : MvxApplication
    {
        /// <summary>
        /// Assemblies searched for IModule implementations by InitializeModules; those modules add
        /// their own registrations and map creators.
        /// </summary>
        private readonly Assembly[] moduleAssemblies =
        {
            typeof(DataCache.Module).GetTypeInfo().Assembly,
            typeof(DataCache.RealmIO.Module).GetTypeInfo().Assembly,
            typeof(Selnotor.WebBackend.Module).GetTypeInfo().Assembly
        };

        /// <summary>
        /// Only this assembly is scanned for Service types, JSON converters and map creators.
        /// </summary>
        private readonly Assembly[] searchAssemblies = { typeof(App).GetTypeInfo().Assembly };

        /// <summary>
        /// Repeating sync timer. It is created on login and disposed on logout or when a tick finds
        /// the user logged out; it is null while none runs.
        /// </summary>
        private Timer syncTimer;
        /// <summary>
        /// UTC time when the last sync started. DateTime.MinValue means none since the last login
        /// or logout, so the next threshold check passes.
        /// </summary>
        private DateTime lastSync = DateTime.MinValue;

        private ILogger log;

        /// <summary>
        /// Order matters here. The logger comes first because InitializeModules logs failures.
        /// Services and module types are registered before the mapper and AppStart are built. The
        /// event wiring resolves services, so it runs after every registration.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            var loggerProvider = Mvx.IoCProvider.Resolve<ILoggerFactory>();
            log = loggerProvider.CreateLogger<App>();

            // Every creatable type in this assembly whose name ends with "Service" becomes a lazy
            // singleton under each of its interfaces.
            RegisterAllThatEndWith("Service", searchAssemblies);

            InitializeJson();

            // Modules register their own types here and return their map creators, which the
            // mapper needs next.
            var otherMapCreators = InitializeModules();

            InitializeMapper(otherMapCreators);

            // Register AppStart, which is used to route to first ViewModel
            Mvx.IoCProvider.ConstructAndRegisterSingleton<IMvxAppStart, AppStart>();
            // Resolve AppStart
            var appStart = Mvx.IoCProvider.Resolve<IMvxAppStart>();

            // Register app start, which starts the next view model after the app has finished its setup
            RegisterAppStart(appStart);

            // Its StateChanged handler is subscribed before the one added in SetupSync.
            RegisterApplicationMessages();

            SetupSync();
        }

        private void InitializeJson()
        {
            // The factory runs each time Json.NET asks for default settings, so each run creates
            // fresh instances of all JsonConverter types found in this assembly by reflection.
            JsonConvert.DefaultSettings = () =>
            {
                List<JsonConverter> converter = this.GetInstanceOfTypes<JsonConverter>(searchAssemblies);

                var settings = new JsonSerializerSettings
                {
                    Converters = converter,
                    DateFormatHandling = DateFormatHandling.IsoDateFormat
                };
                return settings;
            };
        }

        /// <summary>
        /// Maximum number of messages kept in LastMessages; Log resets values below 1 to 500.
        /// </summary>
        public static int LogSize = 500;
        /// <summary>
        /// Capacity is LogSize + 1 because Log adds a message before it trims the oldest one.
        /// </summary>
        public static readonly IList<string> LastMessages = new List<string>(LogSize + 1);

        /// <summary>
        /// Map creators from this assembly are applied first, then those from modules. All of them
        /// go into one configuration, whose mapper is registered as a singleton.
        /// </summary>
        private void InitializeMapper(List<IMapCreator> otherMapCreators)
        {
            var mapCreators = this.GetInstanceOfTypes<IMapCreator>(searchAssemblies);
            mapCreators.AddRange(otherMapCreators);
            var mapConfig = new MapperConfiguration(cfg =>
            {
                // AutoMapper 10 tries every private generic extension method of Enumerable on the
                // source types and fails on their newer type constraints; public methods suffice.
                cfg.ShouldMapMethod = method => method.IsPublic;
                foreach(var mapCreator in mapCreators)
                {
                    mapCreator.CreateMap(cfg);
                }
                // Destination properties with no matching source member and no setter are ignored
                // instead of being left as unmapped members.
                cfg.ForAllPropertyMaps(n => n.SourceMember == null && n.DestinationMember is PropertyInfo property && property.SetMethod == null, (info, expression) => expression.Ignore());
            });

            Mvx.IoCProvider.RegisterSingleton(mapConfig.CreateMapper());
        }

        /// <summary>
        /// Returns one new instance of every creatable type in the given assemblies that is
        /// assignable to T, built with its parameterless constructor. A matching type without one
        /// makes Activator.CreateInstance throw.
        /// </summary>
        private List<T> GetInstanceOfTypes<T>(IEnumerable<Assembly> searchAssemblies)
        {
            var list = new List<T>();
            foreach(var assembly in searchAssemblies)
            {
                var insts = base.CreatableTypes(assembly).Inherits<T>().Select(type => (T) Activator.CreateInstance(type));
                list.AddRange(insts);
            }
            return list;
        }

        /// <summary>
        /// Registers each creatable type whose name ends with endswith as a lazy singleton for
        /// every interface it implements, so it is built on first resolve and shared afterwards.
        /// </summary>
        private void RegisterAllThatEndWith(string endswith, IEnumerable<Assembly> searchAssemblies)
        {
            foreach(var assembly in searchAssemblies)
            {
                base.CreatableTypes(assembly).EndingWith(endswith).AsInterfaces().ToList().RegisterAsLazySingleton();
            }
        }

        /// <summary>
        /// For each module, singleton types become lazy singletons, map creators are collected, and
        /// plain types are registered as dynamic (a new instance per resolve). Null collections are
        /// skipped. Only after this does the module's Initialize run, so its registrations already
        /// exist.
        /// </summary>
        private List<IMapCreator> InitializeModules()
        {
            var mapCreators = new List<IMapCreator>();
            try
            {
                var moduleInstances = this.GetInstanceOfTypes<DataModels.IModule>(moduleAssemblies);
                foreach (var module in moduleInstances)
                {
                    var singletonTypes = module.SingletonTypes;
                    singletonTypes?.AsInterfaces().RegisterAsLazySingleton();

                    if (module.AutoMapperMappings != null)
                    {
                        mapCreators.AddRange(module.AutoMapperMappings);
                    }

                    var types = module.Types;
                    types?.AsInterfaces().RegisterAsDynamic();

                    module.Initialize();
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and rethrown, so Initialize stops. For a
                // ReflectionTypeLoadException each loader exception is logged too, with the type
                // name when it is a TypeLoadException.
                log.LogError(e, "Couldn't load all Modules!");
                if (e is ReflectionTypeLoadException ee)
                {
                    foreach (Exception ex in ee.LoaderExceptions)
                    {
                        if(ex is TypeLoadException loaderException)
                        {
                            log.LogError(loaderException, "LoaderException while loading Type: '{0}'", loaderException.TypeName);
                        } else
                        {
                            log.LogError(ex, "LoaderException.");
                        }
                    }
                }
                throw;
            }

            return mapCreators;
        }

        /// <summary>
        /// Forwards data-change events as CacheDataChanged messages that carry their source, and
        /// user-state changes as ResetClient messages. The messenger is resolved anew at each
        /// event.
        /// </summary>
        private void RegisterApplicationMessages()
        {
            var dbService = Mvx.IoCProvider.Resolve<IDatabaseService>();
            dbService.DataChanged += (sender, args) =>
            {
                Mvx.IoCProvider.Resolve<IMvxMessenger>()
                    .Publish(new CacheDataChanged(dbService));
            };

            var timeEntryRepository = Mvx.IoCProvider.Resolve<IRepository<TimeEntry>>();
            timeEntryRepository.DataChanged += (sender, args) =>
            {
                Mvx.IoCProvider.Resolve<IMvxMessenger>()
                    .Publish(new CacheDataChanged(timeEntryRepository));
            };
            var amendmentRepository = Mvx.IoCProvider.Resolve<IRepository<Amendment>>();
            amendmentRepository.DataChanged += (sender, args) =>
            {
                Mvx.IoCProvider.Resolve<IMvxMessenger>()
                    .Publish(new CacheDataChanged(amendmentRepository));
            };

            var userService = Mvx.IoCProvider.Resolve<IUserService>();
            userService.StateChanged += (sender, state) =>
            {
                var messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
                // LoggedInAndAuthenticated publishes nothing. A value outside the enum throws
                // inside the handler.
                switch (state)
                {
                    case UserState.LoggedIn:
                        messenger.Publish(new ResetClient(userService, ResetClientReason.Login));
                        break;
                    case UserState.LoggedInAndAuthenticated:
                        break;
                    case UserState.LoggedOut:
                        messenger.Publish(new ResetClient(userService, ResetClientReason.Logout));
                        break;
                    case UserState.Unknown:
                        messenger.Publish(new ResetClient(userService, ResetClientReason.Unknown));
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(state), state, null);
                }
            };
        }

        /// <summary>
        /// Login starts a repeating timer that syncs once SyncAtLeastEveryMinutes have passed since
        /// the last sync, checked every SyncAgainOnlyAfterMinutes. The LoggedInAndAuthenticated state
        /// triggers a one-off sync, and Logout stops the timer.
        /// </summary>
        private void SetupSync()
        {
            var settings = Mvx.IoCProvider.Resolve<IAppSettingsService>();
            var userService = Mvx.IoCProvider.Resolve<IUserService>();
            var networkService = Mvx.IoCProvider.Resolve<IPlatformNetworkStatusService>();

            userService.StateChanged += (sender, state) =>
            {
                if (state == UserState.LoggedIn)
                {
                    // On login, reauthenticate at once if there is a data connection but the
                    // server session is not yet authenticated.
                    if (networkService.IsDataConnected && !userService.LoggedInAuthenticated)
                    {
                        userService.ReAuthenticateWithServer();
                    }

                    // Only one timer runs at a time, so a timer left from an earlier login is
                    // disposed first.
                    if (syncTimer != null)
                    {
                        log.LogInformation("Disposing old timer.");
                        syncTimer.Dispose();
                        syncTimer = null;
                    }

                    log.LogInformation("Starting new Sync Timer.");
                    // Resetting lastSync makes the first tick sync, provided the user is
                    // authenticated by then.
                    lastSync = DateTime.MinValue;
                    // System.Threading.Timer runs this callback on a thread-pool thread, first
                    // after SyncAgainOnlyAfterMinutes and then repeatedly at that interval.
                    syncTimer = new Timer(timerState =>
                    {
                        log.LogInformation("Executing Sync Timer Task.");
                        if (!userService.LoggedIn)
                        {
                            log.LogInformation("Disposing timer after logout.");
                            // The logout handler may have disposed and cleared the timer already.
                            syncTimer?.Dispose();
                            syncTimer = null;
                        }
                        else
                        {
                            // Example: with SyncAtLeastEveryMinutes 60 and
                            // SyncAgainOnlyAfterMinutes 15, ticks come every 15 minutes. A tick
                            // starts a sync only when the last one began more than 60 minutes
                            // earlier.
                            DateTime syncThreshold =
                                DateTime.UtcNow.AddMinutes(
                                    -settings.SyncAtLeastEveryMinutes);
                            if (lastSync < syncThreshold)
                            {
                                if (userService.LoggedInAuthenticated)
                                {
                                    log.LogInformation("Starting a full Sync as last sync more than an hour ago.");
                                    // lastSync is set before SyncWithServer is called, so the
                                    // interval counts from the start of a sync.
                                    lastSync = DateTime.UtcNow;
                                    SyncTaskHelper.SyncWithServer();
                                }
                                else
                                {
                                    // When the user is not authenticated, ticks try to
                                    // reauthenticate instead. A later LoggedInAndAuthenticated state
                                    // then triggers the sync.
                                    if (networkService.IsDataConnected)
                                    {
                                        userService.ReAuthenticateWithServer();
                                    }
                                }
                            }
                        }
                    }, null, TimeSpan.FromMinutes(settings.SyncAgainOnlyAfterMinutes),
                        TimeSpan.FromMinutes(settings.SyncAgainOnlyAfterMinutes));
                }
                else if (state == UserState.LoggedInAndAuthenticated)
                {
                    // After authentication the shorter window applies. With
                    // SyncAgainOnlyAfterMinutes 15, no sync starts if one began in the last 15
                    // minutes. Right after login lastSync is MinValue, so a sync does start.
                    DateTime syncThreshold =
                        DateTime.UtcNow.AddMinutes(
                            -settings.SyncAgainOnlyAfterMinutes);
                    if (lastSync < syncThreshold)
                    {
                        lastSync = DateTime.UtcNow;
                        // Blocks the thread that raised the state change for five seconds before
                        // the sync starts.
                        Task.Delay(TimeSpan.FromSeconds(5)).Wait();
                        log.LogInformation("Starting a full Sync after login to server.");
                        lastSync = DateTime.UtcNow;
                        SyncTaskHelper.SyncWithServer();
                    }
                }
                else if (state == UserState.LoggedOut)
                {
                    if (syncTimer != null)
                    {
                        log.LogInformation("Disposing old timer.");
                        syncTimer.Dispose();
                        syncTimer = null;
                    }

                    // Clearing lastSync lets the next login sync without waiting for the
                    // threshold.
                    lastSync = DateTime.MinValue;
                }
            };

            // When the connection returns while the user is logged in but unauthenticated,
            // reauthentication is retried at once rather than on the next tick.
            networkService.NetworkStatusChanged += (sender, service) =>
            {
                if (service.IsDataConnected)
                {
                    log.LogInformation("Dataconnection connected.");
                    if (userService.LoggedIn && !userService.LoggedInAuthenticated)
                    {
                        userService.ReAuthenticateWithServer();
                    }
                }
                else
                {
                    log.LogInformation("Dataconnection disconnected.");
                }
            };
        }

        /// <summary>
        /// Appends to a bounded history. Once LastMessages holds more than LogSize entries the
        /// oldest is dropped; with LogSize 500, the 501st message removes the first. Access is
        /// serialized by locking on the list.
        /// </summary>
        public static void Log(string message)
        {
            if (LogSize < 1)
            {
                LogSize = 500;
            }
            lock (LastMessages)
            {
                LastMessages.Add(message);
                if (LastMessages.Count > LogSize)
                {
                    LastMessages.RemoveAt(0);
                }
            }
        }
    }
}
