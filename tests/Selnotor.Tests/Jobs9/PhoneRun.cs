using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Selnotor.Tests.Host;
using SelnotorServer;

namespace Selnotor.Tests.Jobs9
{
    /// <summary>The server stand-in on a free port and a fresh phone folder; the app started on the phone stand-in and given a user's commands.</summary>
    public sealed class PhoneRun : IAsyncDisposable
    {
        private WebApplication server;
        private string url;
        private Process phone;

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "selnotor-jobs9-" + Guid.NewGuid().ToString("N"));

        public Store Store => server.Services.GetRequiredService<Store>();

        public Account Mueller => Store.Tenants.SelectMany(t => t.Users).Single(u => u.Information.Username == "mmueller");

        public static async Task<PhoneRun> Start()
        {
            var run = new PhoneRun();
            (run.server, run.url) = await ServerHost.Start("http://127.0.0.1:0");
            return run;
        }

        /// <summary>Starts the app and returns its first screen.</summary>
        public string Launch()
        {
            phone = AndroidHostTests.Start(Folder, url);
            return AndroidHostTests.Read(phone);
        }

        public string LogIn()
        {
            Launch();
            return Do("type username mmueller", "type password Hafen-2024", "tap login");
        }

        /// <summary>Gives the commands, then looks: the echoed commands and the screen.</summary>
        public string Do(params string[] commands)
        {
            foreach (var command in commands.Append("screen")) phone.StandardInput.WriteLine(command);
            return AndroidHostTests.Read(phone);
        }

        /// <summary>Looks again every half second until the screen shows what is awaited (at most half a minute).</summary>
        public string Until(Func<string, bool> shown)
        {
            var screen = Do();
            for (var i = 0; i < 60 && !shown(screen); i++) screen = Do("wait 0.5");
            return screen;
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
