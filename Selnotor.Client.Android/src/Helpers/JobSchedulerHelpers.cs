using Android.App.Job;
using Android.Content;
using Java.Lang;

namespace Selnotor.Client.Android.Helpers
{
    public static class JobSchedulerHelpers
    {
        /// <summary>
        /// A single fixed id for the sync job, so each schedule call replaces the previous job.
        /// </summary>
        public static readonly int SyncJobId = 110;

        public static JobInfo.Builder CreateJobInfoBuilderForSync(this Context context)
        {
            var componentName = context.GetComponentNameForJob<BackgroundWorker.SelnotorBackendSyncJob>();
            return new JobInfo.Builder(SyncJobId, componentName);
        }

        /// <summary>
        /// Returns a ComponentName for the JobScheduler class for a specific class.
        /// ...JobScheduler class for this APK with the service that is allowed to do the job.
        /// </summary>
        /// <param name="context"></param>
        /// <typeparam name="T">Class like "Service" that extends Android.App.Job.JobService.</typeparam>
        /// <returns></returns>
        public static ComponentName GetComponentNameForJob<T>(this Context context) where T : JobService
        {
            // T must be a registered Java subclass of JobService, or the component cannot be
            // resolved.
            Class jsClass = Class.FromType(typeof(T));
            return new ComponentName(context, jsClass);
        }
    }
}
