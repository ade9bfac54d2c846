/*
 * Runs a backend sync when Android's job scheduler starts this service. It first makes sure
 * MvvmCross is set up so the IoC container can resolve a logger and ISyncService. The sync then
 * runs on a background task, and its continuation tells the scheduler the job is done.
 */
using System;
using System.Threading.Tasks;
using Android.App.Job;
using Android.App;
using Microsoft.Extensions.Logging;
using MvvmCross;
using Selnotor.DataModels.Services;

namespace Selnotor.Client.Android.BackgroundWorker
{
    [Service(Permission = "android.permission.BIND_JOB_SERVICE")]
    public class SelnotorBackendSyncJob : global::Android.App.Job.JobService
    {
        public override bool OnStartJob(global::Android.App.Job.JobParameters @params)
        {
            // The IoC container is only used after this, because a scheduled job can start before
            // any activity has set up the app.
            var mvxAndroidSetup = MvvmCross.Platforms.Android.Core.MvxAndroidSetupSingleton
                .EnsureSingletonAvailable(ApplicationContext);
            mvxAndroidSetup.EnsureInitialized();
            var loggerFactory = MvvmCross.Mvx.IoCProvider.Resolve<ILoggerFactory>();
            // The logger stays null if no factory is registered, so every log call uses the
            // null-conditional operator.
            ILogger log = null;
            if (loggerFactory != null)
                log = loggerFactory.CreateLogger<BackgroundWorkerServiceRunner>();
            log?.LogInformation("SelnotorBackendSyncJob started ");
            try
            {

                var syncService = Mvx.IoCProvider.Resolve<ISyncService>();
                // The sync runs off the main thread and the job is finished from the continuation,
                // which runs on both success and failure; a failed sync is logged and rescheduled.
                Task.Run(() => { return syncService.Run(); } ).ContinueWith(x =>
                {
                    if (x.IsFaulted)
                        log?.LogError(x.Exception, "SelnotorBackendSyncJob exited with error ");
                    else
                        log?.LogInformation("SelnotorBackendSyncJob finished");
                    JobFinished(@params, x.IsFaulted);
                });
            }
            catch (Exception ex)
            {
                // Only failures while resolving the service or starting the task land here;
                // exceptions thrown inside the sync reach the continuation instead.
                log?.LogError(ex, "SelnotorBackendSyncJob exited with error ");
            }
            // Returning true tells the scheduler the work goes on on another thread until
            // JobFinished is called.
            return true;
        }

        public override bool OnStopJob(global::Android.App.Job.JobParameters @params)
        {
            // Returning false asks the scheduler not to reschedule a job it stopped early.
            return false;
        }
    }
}
