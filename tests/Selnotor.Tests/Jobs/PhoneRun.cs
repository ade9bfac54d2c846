using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using SelnotorServer;
using Selnotor.Tests.Host;
using Xunit;

namespace Selnotor.Tests.Jobs
{
    /// <summary>The app on the phone stand-in (its own process), driven by commands, against the server stand-in on a free port.</summary>
    internal sealed class PhoneRun : IAsyncDisposable
    {
        private WebApplication server;
        private Store store;
        private Process phone;

        public string Folder { get; } = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "selnotor-job-" + Guid.NewGuid().ToString("N"))).FullName;
        public Account User { get; private set; }

        /// <summary>Starts the server (its user's data first changed by seed) and the app; logs in, asks for a full sync in the settings and opens the calendar once it shows entries.</summary>
        public static async Task<PhoneRun> Calendar(Action<Account> seed = null)
        {
            var run = new PhoneRun();
            string url;
            (run.server, url) = await ServerHost.Start("http://127.0.0.1:0");
            run.store = run.server.Services.GetRequiredService<Store>();
            run.User = run.store.Tenants.Single(t => t.Domain == "intern").Users.Single(u => u.Information.Username == "mmueller");
            seed?.Invoke(run.User);
            run.phone = AndroidHostTests.Start(Path.Combine(run.Folder, "phone"), url);
            AndroidHostTests.Read(run.phone);
            run.Do("type username mmueller", "type password Hafen-2024", "tap login", "menu nav_settings", "tap pref_fullSync", "menu nav_calendar");
            run.Until(screen => screen.Contains("event "));
            return run;
        }

        /// <summary>Gives the commands, then looks: the host's echo of them and the screen.</summary>
        public string Do(params string[] commands)
        {
            foreach (var command in commands.Append("screen")) phone.StandardInput.WriteLine(command);
            return AndroidHostTests.Read(phone);
        }

        /// <summary>Looks again every half second until the screen shows what is asked, at most 20 seconds.</summary>
        public string Until(Func<string, bool> shows)
        {
            var screen = Do();
            for (var i = 0; i < 40 && !shows(screen); i++) screen = Do("wait 0.5");
            Assert.True(shows(screen), screen);
            return screen;
        }

        /// <summary>Reads the server's state of the user.</summary>
        public T Server<T>(Func<Account, T> read)
        {
            lock (store) return read(User);
        }

        public async ValueTask DisposeAsync()
        {
            if (!phone.HasExited) phone.StandardInput.WriteLine("quit");
            phone.WaitForExit();
            await server.StopAsync();
            Directory.Delete(Folder, true);
        }
    }
}
