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
    /// Runs one sync per intent on the IntentService worker, awaiting ISyncService.Run off that
    /// thread.
    /// </summary>
    [global::Android.Runtime.Preserve(AllMembers = true)]
    [Service(Label = "Selnotor Client Synchronization")]
    public sealed class BackgroundWorkerServiceRunner : MvxIntentService
    {
        public BackgroundWorkerServiceRunner() : base("BackgroundWorkerService")
        {
        }

        /// <summary>
        /// async void: the handler returns at the first await, so the service can finish before the
        /// sync does, and "finished" is logged only after the sync ends.
        /// </summary>
        protected override async void OnHandleIntent(Intent intent)
        {
            base.OnHandleIntent(intent);

            var logFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
            var log = logFactory.CreateLogger<BackgroundWorkerServiceRunner>();
            log.LogInformation($"BackgroundWorker started ");

            try
            {
                var syncService = Mvx.IoCProvider.Resolve<ISyncService>();
                await Task.Run(() => syncService.Run());
            }
            catch (Exception ex)
            {
                log.LogError(ex, "BackgroundWorker exited with error ");
            }

            log.LogInformation($"BackgroundWorker finished ");
        }
    }
}
