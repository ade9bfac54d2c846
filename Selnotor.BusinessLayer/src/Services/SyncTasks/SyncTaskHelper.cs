/*
 * Builds and schedules the sets of sync tasks. SyncWithServer throttles full runs through a shared
 * timestamp guarded by a lock. Each run hands the download tasks to ISyncService before the upload
 * tasks, and AmendmentSync schedules just the amendment pair.
 */
using System;
using MvvmCross;
using Selnotor.DataModels.Services;

namespace Selnotor.BusinessLayer.Services.SyncTasks
{
    public static class SyncTaskHelper
    {
        /// <summary>
        /// Starts a day in the past, so the first throttled call goes through for any interval
        /// below one day.
        /// </summary>
        private static DateTime lastFullSyncCall = DateTime.UtcNow.AddDays( -1 );
        private static readonly object locker = new object();

        public static void SyncWithServer()
        {
            SyncWithServer( TimeSpan.FromMinutes( 1 ) );
        }

        public static void SyncWithServerForced()
        {
            // A zero interval lets any call through unless no time has passed since the last run,
            // because the comparison below is strictly greater.
            SyncWithServer( TimeSpan.Zero );
        }

        public static void SyncWithServer( TimeSpan minTimeSinceLastSync )
        {
            // Read before taking the lock, so a caller that waited compares the time it arrived
            // against the value a previous caller just stored. Example with the one-minute
            // default: last run at t, a call at t+40s does nothing, and one at t+65s runs.
            var time = DateTime.UtcNow;

            lock ( locker )
            {
                // The check and the update happen under the lock, so two concurrent callers cannot
                // both start a run.
                if ( time - lastFullSyncCall > minTimeSinceLastSync )
                {
                    lastFullSyncCall = time;

                    DownloadFromServer();

                    UploadToServer();
                }
            }
        }

        /// <summary>
        ///     Adds all required tasks to synchronise the local copy of the data with the data on the server
        /// </summary>
        public static void DownloadFromServer()
        {
            var scheduler    = Mvx.IoCProvider.Resolve<ISyncService>();
            var companySync  = Mvx.IoCProvider.IoCConstruct<CompaniesSyncTask>();
            var jobSync      = Mvx.IoCProvider.IoCConstruct<JobsSyncTask>();
            var typeSync     = Mvx.IoCProvider.IoCConstruct<TimeEntryTypesSyncTask>();
            var timesSync    = Mvx.IoCProvider.IoCConstruct<TimeEntriesSyncTask>();
            var amendmentSync = Mvx.IoCProvider.IoCConstruct<AmendmentsSyncTask>();

            scheduler.AddTask( companySync, jobSync, typeSync, timesSync, amendmentSync );
        }

        /// <summary>
        ///     Adds all required tasks to upload all local changes to the server
        /// </summary>
        public static void UploadToServer()
        {
            var scheduler      = Mvx.IoCProvider.Resolve<ISyncService>();
            var timesUpload    = Mvx.IoCProvider.IoCConstruct<TimeEntriesUploadSyncTask>();
            var amendmentUpload = Mvx.IoCProvider.IoCConstruct<AmendmentUploadSyncTask>();
            var fileUpload     = Mvx.IoCProvider.IoCConstruct<FileUploadSyncTask>();
            var fileDelete     = Mvx.IoCProvider.IoCConstruct<FileUploadDeleteSyncTask>();

            scheduler.AddTask( timesUpload, amendmentUpload, fileUpload, fileDelete );
        }

        public static void AmendmentSync()
        {
            var scheduler      = Mvx.IoCProvider.Resolve<ISyncService>();
            var amendmentSync  = Mvx.IoCProvider.IoCConstruct<AmendmentsSyncTask>();
            var amendmentUpload = Mvx.IoCProvider.IoCConstruct<AmendmentUploadSyncTask>();

            scheduler.AddTask( amendmentSync, amendmentUpload );
        }
    }
}
