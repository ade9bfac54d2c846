/*
 * Backs a debug screen whose methods pass straight through to the sync helper and to database and
 * platform services. The services are resolved from the IoC container on each call rather than
 * injected, so nothing is held between calls.
 */
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Selnotor.BusinessLayer.Services.SyncTasks;
using Selnotor.DataCache;
using Selnotor.DataModels.Services;

namespace Selnotor.BusinessLayer.ViewModels
{
	public sealed class PreferencesDebugViewModel : MvxViewModel
	{
		public void DownloadDataFromServer()
		{
			SyncTaskHelper.DownloadFromServer();
		}

		public void UploadDataToServer()
		{
			SyncTaskHelper.UploadToServer();
		}

		public void CopyCacheDb()
		{
			var databaseService = Mvx.IoCProvider.Resolve<IDatabaseService>();
			databaseService.CopyCurrentUserDatabaseToExternalStorage();
		}

		public void CopyCacheFiles()
		{
			var platformTasksService = Mvx.IoCProvider.Resolve<IPlatformTasksService>();
			platformTasksService.CopyFilesToPublicStorage();
		}

		public void DeleteCacheDb()
		{
			var databaseService = Mvx.IoCProvider.Resolve<IDatabaseService>();
			databaseService.RemoveCurrentUserDatabase();
		}
	}
}
