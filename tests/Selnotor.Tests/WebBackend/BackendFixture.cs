/*
 * Starts the server on loopback, puts small fixed-value and in-memory implementations of the app
 * services into the static MvvmCross container, joins the web backend module, logs in and pulls
 * companies, jobs and entry types into the memory repositories. xUnit builds one BackendFixture
 * for the "WebBackend" collection and hands it to every test class in it. Tests reach the module's
 * services through Resolve and refresh local data through Sync, which writes a web repository's
 * result into the matching MemoryRepository. TestUserService holds the current tokens and counts
 * refreshes, so tests can swap or spoil them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MvvmCross;
using MvvmCross.IoC;
using Selnotor.DataCache;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;
using SelnotorServer;
using Xunit;

namespace Selnotor.Tests.WebBackend
{
    /// <summary>
    /// Parallel runs are off because the fixture replaces the static Mvx.IoCProvider and the tests
    /// change the shared login and the server's data.
    /// </summary>
    [CollectionDefinition("WebBackend", DisableParallelization = true)]
    public sealed class WebBackendCollection : ICollectionFixture<BackendFixture>
    {
    }

    /// <summary>
    /// The server stand-in on a free loopback port and 008's module joined the way App does it,
    /// with 001's services handed in as small test classes; logged in as the seed's first user.
    /// </summary>
    public sealed class BackendFixture : IAsyncLifetime
    {
        public const string Username = "mmueller";
        public const string Password = "Hafen-2024";

        public WebApplication Server { get; private set; }
        public string Url { get; private set; }
        public TestUserService UserService { get; } = new TestUserService();

        /// <summary>
        /// Port 0 lets the operating system choose a free port; the Url handed back by
        /// ServerHost.Start is the address every client service below is pointed at.
        /// </summary>
        public async Task InitializeAsync()
        {
            (Server, Url) = await ServerHost.Start("http://127.0.0.1:0");

            Mvx.IoCProvider = new MvxIoCProvider();
            Mvx.IoCProvider.RegisterSingleton<ILoggerFactory>(NullLoggerFactory.Instance);
            // The root ends in a {0} placeholder; the login test expects the server as Url +
            // "/intern", so the domain name fills it.
            Mvx.IoCProvider.RegisterSingleton<IAppSettingsService>(new TestAppSettingsService(Url + "/{0}"));
            Mvx.IoCProvider.RegisterSingleton<IUserSettingsService>(new TestUserSettingsService());
            // The same instance as the UserService property, so tests see and change the tokens
            // the module works with.
            Mvx.IoCProvider.RegisterSingleton<IUserService>(UserService);
            // Each entity type gets its own empty MemoryRepository, shared through the container
            // by Sync and the module.
            Mvx.IoCProvider.RegisterSingleton<IRepository<Company>>(new MemoryRepository<Company>());
            Mvx.IoCProvider.RegisterSingleton<IRepository<Costcenter>>(new MemoryRepository<Costcenter>());
            Mvx.IoCProvider.RegisterSingleton<IRepository<SubCostcenter>>(new MemoryRepository<SubCostcenter>());
            Mvx.IoCProvider.RegisterSingleton<IRepository<Job>>(new MemoryRepository<Job>());
            Mvx.IoCProvider.RegisterSingleton<IRepository<TimeEntryType>>(new MemoryRepository<TimeEntryType>());
            Mvx.IoCProvider.RegisterSingleton<IRepository<TimeEntry>>(new MemoryRepository<TimeEntry>());

            // Joined only after every registration, so whatever the module resolves from the
            // container is already in place.
            Selnotor.Tests.BusinessLayer.AppHost.Join(new Selnotor.WebBackend.Module());

            // A refused login yields null and would leave the fixture logged out; the syncs below
            // are authenticated calls and must come after this line.
            UserService.Authentication = (UserAuthentication)await Resolve<IOAuth2Service>().Login(Username, Password, "intern");
            // Time entries and amendments look their job, type and company up, as after a sync.
            await Sync<Company>();
            await Sync<Job>();
            await Sync<TimeEntryType>();
        }

        public Task DisposeAsync() => Server.DisposeAsync().AsTask();

        public T Resolve<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

        /// <summary>
        /// Fetches a web repository's data into the local repository, as the sync does.
        /// </summary>
        public async Task<TData[]> Sync<TData>() where TData : class, IGuidModel
        {
            var data = await Resolve<Selnotor.WebBackend.IWebRepository<TData>>().RequestData();
            // Write keys by Id, so records already stored are replaced and none are removed; a
            // record the server no longer has stays in the local repository.
            Resolve<IRepository<TData>>().Write(data);
            return data;
        }
    }

    public sealed class TestUserService : IUserService
    {
        public UserAuthentication Authentication;
        /// <summary>
        /// Counts ReAuthenticateWithServer calls, which lets a test check that an unauthorized call
        /// led to exactly one refresh.
        /// </summary>
        public int Refreshes;

        public bool LoggedIn => Authentication != null;
        public bool LoggedInAuthenticated => Authentication != null;
        public UserInformation User => UserInformation.DefaultEmpty(BackendFixture.Username, Authentication?.Server);
        public UserAuthentication UserAuthentication => Authentication;
        public event EventHandler<UserState> StateChanged;

        public bool TryLogin() => LoggedIn;

        public async Task<bool> ReAuthenticateWithServer()
        {
            Refreshes++;
            var result = await Mvx.IoCProvider.Resolve<IOAuth2Service>().ForceTokenRefresh(Authentication.RefreshToken, "intern");
            // A refused refresh returns something other than UserAuthentication, such as
            // InvalidAuthentication; then the old tokens are kept and false is returned.
            Authentication = result as UserAuthentication ?? Authentication;
            return result is UserAuthentication;
        }

        public Task Login(string username, string password, string domain) => throw new NotSupportedException();
        public Task Logout() => throw new NotSupportedException();
    }

    public sealed class TestAppSettingsService : IAppSettingsService
    {
        public TestAppSettingsService(string webBackendRoot) => WebBackendRoot = webBackendRoot;

        public string WebBackendRoot { get; }
        /// <summary>
        /// Two retries 10 ms apart keep failing calls from slowing the tests down.
        /// </summary>
        public int WebBackendRetries => 2;
        public TimeSpan WebBackendCommunicationRetrydelay => TimeSpan.FromMilliseconds(10);
        public TimeSpan WebBackendCommunicationTimeout => TimeSpan.FromSeconds(20);
        public TimeSpan WebBackendLoginTimeout => TimeSpan.FromSeconds(20);
        public TimeSpan UserRefreshTokenExpiration => TimeSpan.FromDays(30);
        public int CacheImageSize => 0;
        public int CacheMaxImages => 0;
        public int CacheImageQuality => 0;
        public int SyncAtLeastEveryMinutes => 0;
        public int SyncAgainOnlyAfterMinutes => 0;
        public Task LoadSettings(string name = "AppSettings") => Task.CompletedTask;
    }

    public sealed class TestUserSettingsService : IUserSettingsService
    {
        public int SyncFromDays { get; set; } = 40;
        public int SyncToDays { get; set; } = 40;
    }

    /// <summary>
    /// The local cache's repository, in memory, for the converters that look records up by id.
    /// </summary>
    public sealed class MemoryRepository<T> : IRepository<T> where T : class, IGuidModel
    {
        private readonly Dictionary<Guid, T> items = new Dictionary<Guid, T>();

        public event EventHandler DataChanged;
        public T Get(Guid id) => items.TryGetValue(id, out var item) ? item : null;
        /// <summary>
        /// Filtered queries and change tracking are not supported here and throw
        /// NotSupportedException.
        /// </summary>
        public List<T> Get(IFilter<T> filter) => throw new NotSupportedException();
        public List<T> GetAll() => items.Values.ToList();
        public void Write(params T[] elements) => elements.ToList().ForEach(element => items[element.Id] = element);
        /// <summary>
        /// Ids that are not present are skipped, since Dictionary.Remove just returns false for
        /// them.
        /// </summary>
        public void Delete(params T[] elements) => elements.ToList().ForEach(element => items.Remove(element.Id));
        public int Count() => items.Count;
        public int Count(IFilter<T> filter) => throw new NotSupportedException();
        public List<T> GetAllAddedOrUpdated() => throw new NotSupportedException();
        public void PurgeDeleted(params T[] elements) => throw new NotSupportedException();
    }
}
