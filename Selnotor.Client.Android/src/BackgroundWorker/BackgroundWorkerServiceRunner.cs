using Android.App;
using Android.Content;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Platforms.Android.Services;
using System;
using System.Threading.Tasks;
using Selnotor.DataModels.Services;

namespace Selnotor.Client.Android.BackgroundWorker
{
    /// <summary>
    /// Runs one sync per intent on the IntentService worker, which waits for ISyncService.Run, so
    /// queued intents sync one after the other.
    /// </summary>
    [global::Android.Runtime.Preserve(AllMembers = true)]
    [Service(Label = "Selnotor Client Synchronization")]
    public sealed class BackgroundWorkerServiceRunner : MvxIntentService
    {
        public BackgroundWorkerServiceRunner() : base("BackgroundWorkerService")
        {
        }

        /// <summary>
        /// Blocks the worker until the sync ends, so the service stops only after it and "finished"
        /// is logged then.
        /// </summary>
        protected override void OnHandleIntent(Intent intent)
        {
            base.OnHandleIntent(intent);

            var logFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
            var log = logFactory.CreateLogger<BackgroundWorkerServiceRunner>();
            log.LogInformation($"BackgroundWorker started ");

            try
            {
                var syncService = Mvx.IoCProvider.Resolve<ISyncService>();
                Task.Run(() => syncService.Run()).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                log.LogError(ex, "BackgroundWorker exited with error ");
            }

            log.LogInformation($"BackgroundWorker finished ");
        }
    }
}
