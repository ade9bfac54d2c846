using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Selnotor.Tests.Host
{
    /// <summary>The app started on the phone stand-in (its own process) against the server stand-in on a free port.</summary>
    public sealed class AndroidHostTests
    {
        [Fact]
        public async Task LoginShowsTheDrawerAndIsKeptForTheNextStart()
        {
            var (server, url) = await SelnotorServer.ServerHost.Start("http://127.0.0.1:0");
            var folder = Path.Combine(Path.GetTempPath(), "selnotor-phone-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var phone = Start(folder, url))
                {
                    Assert.Contains("activity LoginView", Read(phone));
                    phone.StandardInput.WriteLine("type username mmueller");
                    phone.StandardInput.WriteLine("type password Hafen-2024");
                    phone.StandardInput.WriteLine("tap login");
                    phone.StandardInput.WriteLine("screen");
                    var screen = Read(phone);
                    Assert.Contains("activity DrawerView", screen);
                    Assert.Contains("drawer_fullname TextView \"Max Müller\"", screen);
                    phone.StandardInput.WriteLine("quit");
                    phone.WaitForExit();
                }

                using (var again = Start(folder, url))
                {
                    Assert.Contains("activity DrawerView", Read(again));
                    again.StandardInput.Close();
                    again.WaitForExit();
                }
            }
            finally
            {
                await server.StopAsync();
                Directory.Delete(folder, true);
            }
        }

        internal static Process Start(string folder, string url)
        {
            // The host runs on the tests' own runtime config and dependencies, which hold its references.
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 };
            var bin = AppContext.BaseDirectory;
            foreach (var arg in new[] { "exec", "--runtimeconfig", bin + "Selnotor.Tests.runtimeconfig.json", "--depsfile", bin + "Selnotor.Tests.deps.json", bin + "AndroidHost.dll", folder, "--backend", url + "/{0}" })
                start.ArgumentList.Add(arg);
            return Process.Start(start);
        }

        /// <summary>The next screen the host prints: lines up to an empty one; a host that hangs is stopped.</summary>
        internal static string Read(Process phone)
        {
            var text = new StringBuilder();
            var read = Task.Run(() =>
            {
                for (var line = phone.StandardOutput.ReadLine(); !string.IsNullOrEmpty(line); line = phone.StandardOutput.ReadLine()) text.AppendLine(line);
            });
            if (!read.Wait(TimeSpan.FromMinutes(2))) phone.Kill(true);
            return text.ToString();
        }
    }
}
