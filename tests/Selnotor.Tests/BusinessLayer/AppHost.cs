/*
 * Starts the app for business-layer tests without a phone. AppHost.Start makes a temp folder for
 * settings and Realm, and starts the local server on a free loopback port. It builds an
 * AppSettings.config whose WebBackendRoot points at that server, then runs an MvxSetup of App over
 * a fresh IoC container whose platform services are Fake proxies or recording classes. Tests
 * derive from AppTest to get a new host each, and Dispose stops the server and deletes the folder.
 * The tests share the Mvx collection, which xUnit runs one at a time because Mvx.IoCProvider and
 * the settings and Realm folders are process-wide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Plugin.Settings;
using Realms;
using Selnotor.BusinessLayer;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;
using Xunit;

namespace Selnotor.Tests.BusinessLayer
{
    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class MvxCollection
    {
        public const string Name = "Mvx";
    }

    /// <summary>
    /// The app as the phone starts it: a fresh IoC container, the server stand-in on a free loopback
    /// port, a temp data folder, minimal platform services and App.Initialize.
    /// </summary>
    public sealed class AppHost : IDisposable
    {
        /// <summary>
        /// These must match a user of this domain in the seed the server loads. Store.FindUser
        /// compares the username case-insensitively and the password exactly.
        /// </summary>
        public const string Domain = "intern", Username = "mmueller", Password = "Hafen-2024";

        private WebApplication server;

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "selnotor-" + Guid.NewGuid().ToString("N"));
        public App App => (App)Resolve<IMvxApplication>();
        public Presenter Views { get; } = new Presenter();
        public AccountStorage Account { get; } = new AccountStorage();

        public static async Task<AppHost> Start()
        {
            var host = new AppHost();
            Directory.CreateDirectory(host.Folder);
            // Settings and Realm share one folder here; the Android test keeps Realm in a files
            // subfolder.
            CrossSettings.DataFolder = RealmConfiguration.DefaultFolder = host.Folder;
            string url;
            (host.server, url) = await SelnotorServer.ServerHost.Start("http://127.0.0.1:0");
            // The {0} in WebBackendRoot is kept for the app to fill in, since the server serves
            // everything under /{domain}/. Zero retries and delay make a failed request fail at
            // once.
            var settings = new Dictionary<string, string>
            {
                ["WebBackendRoot"] = url + "/{0}", ["WebBackendLoginTimeoutInSeconds"] = "10",
                ["WebBackendCommunicationTimeoutInSeconds"] = "10", ["WebBackendRetries"] = "0",
                ["WebBackendRetrydelayInSeconds"] = "0", ["UserRefreshTokenExpirationKey"] = "2592000",
                ["CacheImageSize"] = "800", ["CacheMaxImages"] = "50", ["CacheImageQuality"] = "80",
                ["SyncAtLeastEveryMinutes"] = "60", ["SyncAgainOnlyAfterMinutes"] = "5"
            };
            // Keys and values are put into the XML without escaping, so they must not contain
            // quotes, < or &.
            var config = "<configuration>" + string.Concat(settings.Select(s => $"<add key=\"{s.Key}\" value=\"{s.Value}\" />")) + "</configuration>";
            var files = Path.Combine(host.Folder, "files");
            Directory.CreateDirectory(files);

            // A fresh container for each host, so each test starts with no registrations from an
            // earlier one.
            Mvx.IoCProvider = new MvxIoCProvider();
            new Setup(host, config, files).Initialize();
            return host;
        }

        /// <summary>
        /// Polls every 50 ms, at most 600 times (about 30 seconds), then asserts the condition once
        /// more so a condition never met fails the test.
        /// </summary>
        public static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 600 && !condition(); i++)
            {
                await Task.Delay(50);
            }
            Assert.True(condition());
        }

        public T Resolve<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

        /// <summary>
        /// One part's module registered as App.Initialize registers it, and its maps built with the
        /// app's own by App's InitializeMapper; for the tests that run a part without the app.
        /// </summary>
        public static void Join(IModule module)
        {
            // SingletonTypes become lazy singletons under their interfaces, and Types, which may
            // be null, become new instances per resolve.
            module.SingletonTypes.AsInterfaces().RegisterAsLazySingleton();
            module.Types?.AsInterfaces().RegisterAsDynamic();
            // Calls App's private InitializeMapper by reflection on a new App, passing the
            // module's AutoMapper maps as a list; renaming that method breaks this call.
            typeof(App).GetMethod("InitializeMapper", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new App(), new object[] { module.AutoMapperMappings.ToList() });
        }

        /// <summary>The app's sync timer, started by a login and stopped by a logout.</summary>
        public object SyncTimer => typeof(App).GetField("syncTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(App);

        public async Task Login()
        {
            await Resolve<IUserService>().Login(Username, Password, Domain);
            // The login must end authenticated; a failed login fails the calling test here.
            Assert.True(Resolve<IUserService>().LoggedInAuthenticated);
        }

        public void Dispose()
        {
            // Blocks on the server stop because Dispose is synchronous.
            server.StopAsync().Wait();
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Lets a void action stand in a switch arm that needs a value; the null it returns becomes
        /// a default in Fake.Invoke.
        /// </summary>
        private static object Do(Action action)
        {
            action();
            return null;
        }

        /// <summary>The phone's setup: the platform services are minimal ones.</summary>
        private sealed class Setup : MvxSetup<App>
        {
            private readonly AppHost host;
            private readonly string config, files;

            public Setup(AppHost host, string config, string files) => (this.host, this.config, this.files) = (host, config, files);

            /// <summary>
            /// Views are not shown; the presenter only records requests and closings.
            /// </summary>
            protected override IMvxViewPresenter CreateViewPresenter() => host.Views;

            /// <summary>
            /// Registers the platform services before App registers its own. DispatchProxy passes a
            /// property getter as its accessor name, such as get_OS.
            /// </summary>
            protected override void InitializeFirstChance(IMvxIoCProvider ioc)
            {
                ioc.RegisterSingleton<ISecureAccountStorageService>(host.Account);
                ioc.RegisterSingleton(Fake<IPlatformInformationService>.Of((name, args) => name switch
                {
                    "get_OS" => PlatformOS.Android, "get_DeviceId" => "test-device", _ => null
                }));
                // The network always reports a data connection, so syncs are never skipped for
                // being offline.
                ioc.RegisterSingleton(Fake<IPlatformNetworkStatusService>.Of((name, args) => name == "get_IsDataConnected" ? true : null));
                // Only AppSettings.config is served as an asset, from the generated XML; Translate
                // returns its key unchanged. The file operations work on names relative to the
                // files folder.
                ioc.RegisterSingleton(Fake<IPlatformTasksService>.Of((name, args) => name switch
                {
                    "CreateStreamForAsset" => (string)args[0] == "AppSettings.config" ? new MemoryStream(Encoding.UTF8.GetBytes(config)) : null,
                    "Translate" => args[0],
                    "SaveFile" => Do(() => File.WriteAllBytes(Path.Combine(files, (string)args[0]), (byte[])args[1])),
                    "LoadFile" => File.ReadAllBytes(Path.Combine(files, (string)args[0])),
                    "RenameFile" => Do(() => File.Move(Path.Combine(files, (string)args[0]), Path.Combine(files, (string)args[1]))),
                    "DeleteFile" => Do(() => File.Delete(Path.Combine(files, (string)args[0]))),
                    "Files" => Directory.GetFiles(files).Select(Path.GetFileName).ToArray(),
                    _ => null
                }));
                // Every question is answered Yes, so flows that ask for confirmation go on.
                ioc.RegisterSingleton(Fake<IPlatformDialogService>.Of((name, args) => name == "ShowQuestion" ? Task.FromResult(PlatformDialogAnswer.Yes) : null));
                // No answer function: each member returns its type's default, or a completed Task.
                ioc.RegisterSingleton(Fake<IToastService>.Of());
                ioc.RegisterSingleton(Fake<IPlatformCloudMessageService>.Of());
                ioc.RegisterSingleton(Fake<IPlatformFileService>.Of());
            }
        }

        /// <summary>
        /// Records each shown request and closed view model and always reports success.
        /// </summary>
        public sealed class Presenter : IMvxViewPresenter
        {
            public List<MvxViewModelRequest> Shown { get; } = new List<MvxViewModelRequest>();
            public List<IMvxViewModel> Closed { get; } = new List<IMvxViewModel>();

            public Task<bool> Show(MvxViewModelRequest request)
            {
                Shown.Add(request);
                return Task.FromResult(true);
            }

            public Task<bool> Close(IMvxViewModel viewModel)
            {
                Closed.Add(viewModel);
                return Task.FromResult(true);
            }
        }

        /// <summary>
        /// Keeps the account in memory. Remove clears the token, user and refresh time but keeps
        /// Username and Domain.
        /// </summary>
        public sealed class AccountStorage : ISecureAccountStorageService
        {
            public string RefreshToken { get; set; }
            public string Username { get; set; }
            public string Domain { get; set; }
            public DateTime LastRefresh { get; set; }
            public UserInformation User { get; set; }

            public void Save(string refreshToken, string username, string domain)
                => (RefreshToken, Username, Domain, LastRefresh) = (refreshToken, username, domain, DateTime.UtcNow);

            public void Save(UserInformation user) => User = user;

            public void Remove() => (RefreshToken, LastRefresh, User) = (null, DateTime.MinValue, null);
        }
    }

    /// <summary>An interface whose members answer through one function; unanswered ones give defaults.</summary>
    public class Fake<T> : DispatchProxy where T : class
    {
        /// <summary>
        /// Set once in Of; it gets the method's name and arguments.
        /// </summary>
        private Func<string, object[], object> answer;

        public static T Of(Func<string, object[], object> answer = null)
        {
            // DispatchProxy.Create makes a T whose calls all go to Invoke; the cast reaches the
            // proxy's own field.
            var proxy = Create<T, Fake<T>>();
            ((Fake<T>)(object)proxy).answer = answer ?? ((name, args) => null);
            return proxy;
        }

        /// <summary>
        /// The answer is called even for void methods, so side effects such as SaveFile run, but
        /// its result is only returned for non-void ones. With no answer, a Task gives a completed
        /// Task and a value type its default, such as false for bool. Any other reference type,
        /// Task&lt;T&gt; included, gives null, so awaited members need an answer as ShowQuestion
        /// has.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args)
        {
            var type = method.ReturnType;
            return answer(method.Name, args) is { } result && type != typeof(void) ? result
                : type == typeof(Task) ? Task.CompletedTask
                : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }

    /// <summary>Each test gets its own started app.</summary>
    [Collection(MvxCollection.Name)]
    public abstract class AppTest : IAsyncLifetime
    {
        protected AppHost Host { get; private set; }

        /// <summary>
        /// Host is set only here, so it is null until xUnit has run InitializeAsync.
        /// </summary>
        public async Task InitializeAsync() => Host = await AppHost.Start();

        public Task DisposeAsync()
        {
            Host.Dispose();
            return Task.CompletedTask;
        }
    }
}
