/*
 * Time-entry migration in two phases. During the schema migration it turns on optional breaks and
 * zeroes Breaks and Duration; after the realm opens, it recalculates both values through the
 * domain model. A flag set in Migrate tells PostMigrate whether recalculation is due, so both
 * calls must reach the same instance, which the migrator arranges.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Realms;
using System;
using System.Linq;
using Selnotor.DataCache.RealmIO.Models;
using Selnotor.DataModels.Extensions;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Migrations
{
	internal sealed class TimeEntryMigrationStep : IRealmDatabaseMigrationStep
	{
		/// <summary>
		/// This becomes true only after Migrate has handled an old version of 2 or below. Otherwise
		/// PostMigrate does nothing.
		/// </summary>
		private bool migratedFromDynamicDuration;
		private IMapper mapper;

		public TimeEntryMigrationStep(IMapper mapper)
		{
			this.migratedFromDynamicDuration = false;
			this.mapper = mapper;
		}
		
		public ulong FromSchemaVersion => 2;
		
		public void Migrate(Migration migration, ulong oldSchemaVersion, ILogger? log)
		{
			if (oldSchemaVersion <= 2)
			{
				this.migratedFromDynamicDuration = true;
				
				var timeEntriesNew = migration.NewRealm.All<TimeEntryCache>();
				var timeEntriesOld = migration.OldRealm.All<TimeEntryCache>();

				for (var i = 0; i < timeEntriesNew.Count(); i++)
				{
					var timeEntryNewMigration = timeEntriesNew.ElementAt(i);
					var timeEntryOldMigration = timeEntriesOld.ElementAt(i);
					
					timeEntryNewMigration.UseOptionalBreaks = true;
					// These values stay zero only until PostMigrate recalculates them from each
					// entry's data.
					timeEntryNewMigration.Breaks = 0.0;
					timeEntryNewMigration.Duration = 0.0;
				}
			}
		}
		
		public void PostMigrate(Realm realm, ILogger? log)
		{
			if (this.migratedFromDynamicDuration)
			{
				log?.LogInformation("Recalculating duration and breaks for all local timeentries.");
				var timeEntries = realm.All<TimeEntryCache>();

				// All updates run in a single write transaction. Each cached entry is mapped to a
				// TimeEntry, recalculated, and mapped back onto the same managed object, so Realm
				// stores the new values in place.
				realm.Write(() => {
					foreach(var item in timeEntries)
					{
						var timeEntry = mapper.Map<TimeEntry>(item);
						// Recalculate duration and breaks
						timeEntry.UpdateDuration();
						mapper.Map<TimeEntry, TimeEntryCache>(timeEntry, item);
					}
				});
			}
		}
	}
}
