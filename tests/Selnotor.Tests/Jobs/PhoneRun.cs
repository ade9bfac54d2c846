using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using SelnotorServer;
using Xunit;

namespace Selnotor.Tests.Jobs
{
    /// <summary>The server stand-in on a free port and a fresh phone folder; the app started on the phone stand-in (its own process) and given a user's commands.</summary>
    internal sealed class PhoneRun : IAsyncDisposable
    {
        private WebApplication server;
        private string url;
        private Process phone;

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "selnotor-job-" + Guid.NewGuid().ToString("N"));

        public Store Store => server.Services.GetRequiredService<Store>();

        public Account User => Store.Tenants.Single(t => t.Domain == "intern").Users.Single(u => u.Information.Username == "mmueller");

        public static async Task<PhoneRun> Start()
        {
            var run = new PhoneRun();
            (run.server, run.url) = await ServerHost.Start("http://127.0.0.1:0");
            return run;
        }

        /// <summary>Starts the server (its user's data first changed by seed) and the app; logs in, asks for a full sync in the settings and opens the calendar once it shows entries.</summary>
        public static async Task<PhoneRun> Calendar(Action<Account> seed = null)
        {
            var run = await Start();
            seed?.Invoke(run.User);
            run.LogIn();
            run.Do("menu nav_settings", "tap pref_fullSync", "menu nav_calendar");
            run.Until(screen => screen.Contains("event "));
            return run;
        }

        /// <summary>Starts the app and returns its first screen.</summary>
        public string Launch()
        {
            // The host runs on the tests' own runtime config and dependencies, which hold its references.
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 };
            var bin = AppContext.BaseDirectory;
            foreach (var arg in new[] { "exec", "--runtimeconfig", bin + "Selnotor.Tests.runtimeconfig.json", "--depsfile", bin + "Selnotor.Tests.deps.json", bin + "AndroidHost.dll", Folder, "--backend", url + "/{0}" })
                start.ArgumentList.Add(arg);
            phone = Process.Start(start);
            return Read();
        }

        public string LogIn()
        {
            Launch();
            return Do("type username mmueller", "type password Hafen-2024", "tap login");
        }

        /// <summary>Gives the commands, then looks: the host's echo of them and the screen.</summary>
        public string Do(params string[] commands)
        {
            foreach (var command in commands.Append("screen")) phone.StandardInput.WriteLine(command);
            return Read();
        }

        /// <summary>The next screen the host prints: lines up to an empty one; a host that hangs is stopped.</summary>
        private string Read()
        {
            var text = new StringBuilder();
            var read = Task.Run(() =>
            {
                for (var line = phone.StandardOutput.ReadLine(); !string.IsNullOrEmpty(line); line = phone.StandardOutput.ReadLine()) text.AppendLine(line);
            });
            if (!read.Wait(TimeSpan.FromMinutes(2))) phone.Kill(true);
            return text.ToString();
        }

        /// <summary>Looks again every half second until the screen shows what is awaited, at most half a minute.</summary>
        public string Until(Func<string, bool> shown)
        {
            var screen = Do();
            for (var i = 0; i < 60 && !shown(screen); i++) screen = Do("wait 0.5");
            Assert.True(shown(screen), screen);
            return screen;
        }

        /// <summary>Reads the server's state of the user.</summary>
        public T Server<T>(Func<Account, T> read)
        {
            lock (Store) return read(User);
        }

        public void Quit()
        {
            phone.StandardInput.WriteLine("quit");
            phone.WaitForExit();
            phone.Dispose();
            phone = null;
        }

        public Task StopServer() => server.StopAsync();

        public async ValueTask DisposeAsync()
        {
            if (phone != null && !phone.HasExited) phone.Kill(true);
            await server.DisposeAsync();
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
        }
    }
}
