/*
 * Pulls time entry types from the web backend and writes them into the local repository, running
 * in the to-client direction at high priority.
 */
using System.Threading.Tasks;
using MvvmCross;
using Selnotor.DataCache;
using Selnotor.WebBackend;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;

namespace Selnotor.BusinessLayer.Services.SyncTasks
{
	public sealed class TimeEntryTypesSyncTask : SyncTaskBase
	{
		public override SyncDirection Direction => SyncDirection.ToClient;
		public override SyncPriority Priority => SyncPriority.High;

		public override async Task Run()
		{
			var repository = Mvx.IoCProvider.Resolve<IWebRepository<TimeEntryType>>();
			var backendTimeEntryTypes = await repository.RequestData();

			// A null or empty response ends the run without touching the local store.
			if (backendTimeEntryTypes == null || backendTimeEntryTypes.Length == 0)
				return;

			foreach (var timeEntryType in backendTimeEntryTypes)
			{
				// Both timestamps get the task's SyncTime, so every written record carries the
				// same sync instant.
				timeEntryType.LastSynchronized = SyncTime;
				timeEntryType.LastModified = SyncTime;
			}

            var timeEntryTypesRepository = Mvx.IoCProvider.Resolve<IRepository<TimeEntryType>>();
			timeEntryTypesRepository.Write(backendTimeEntryTypes);
		}
	}
}
