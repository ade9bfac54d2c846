/*
 * Finds the migration steps defined in this assembly, keeps those that apply to the old schema
 * version and runs them in ascending FromSchemaVersion order. RunMigration must be called first,
 * because it fills the step lists that RunPostMigration then walks to give each kept step its
 * PostMigrate call on the opened realm. The same step instances serve both phases, so state a step
 * records during Migrate is still there in PostMigrate.
 */
using Microsoft.Extensions.Logging;
using MvvmCross;
using Realms;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Selnotor.DataCache.RealmIO.Migrations
{
    internal sealed class RealmDatabaseMigrator
	{
		private readonly ILogger? log;
		private readonly Migration migration;
		private readonly ulong oldSchemaVersion;
		/// <summary>
		/// Both lists are set by RefreshAvailableMigrations and stay null until RunMigration has
		/// run, so calling RunPostMigration first fails when it iterates.
		/// </summary>
		private List<IRealmDatabaseMigrationStep> migrations = null!;
		private List<IRealmDatabaseMigrationStep> neededMigrations = null!;

		public RealmDatabaseMigrator(Migration migration, ulong oldSchemaVersion, ILogger? log)
		{
			this.migration = migration;
			this.oldSchemaVersion = oldSchemaVersion;
			this.log = log;
		}

		public void RunMigration()
		{
			log?.LogInformation("Starting migration of Realm Database from version {0} to new version {0}.", this.oldSchemaVersion, migration.NewRealm.Config.SchemaVersion);

			// Load available migrations
			RefreshAvailableMigrations();

			// Run all migration steps
			foreach(var step in this.neededMigrations)
			{
				log?.LogInformation("Running migration step: {0}", step.GetType().Name);
				step.Migrate(migration, oldSchemaVersion, log);
			}
		}

		public void RunPostMigration(Realm realm)
		{
			log?.LogInformation("Running post migration ...");

			// Run all post migration steps
			foreach (var step in this.neededMigrations)
			{
				step.PostMigrate(realm, log);
			}

			log?.LogInformation("Finished post migration.");
			log?.LogInformation("Finished Realm Database migration.");
		}

		private void RefreshAvailableMigrations()
		{
			log?.LogInformation("Searching for migration steps ...");

			// Instantiate all classes of this assembly that implement the interface IRealmDatabaseMigrationStep into a list
			this.migrations = typeof(RealmDatabaseMigrator).Assembly.DefinedTypes
				.Where(info => info.ImplementedInterfaces.Contains(typeof(IRealmDatabaseMigrationStep)))
				.Select(mst => Mvx.IoCProvider.IoCConstruct(mst.AsType()))
				.OfType<IRealmDatabaseMigrationStep>().ToList();

			log?.LogInformation("Found {0} migration steps.", this.migrations.Count);
			
			// Filter all migrations that are needed for update from the current to the required schema version
			this.neededMigrations = this.migrations
				.Where(step => this.oldSchemaVersion <= step.FromSchemaVersion)
				.OrderBy(step => step.FromSchemaVersion)
				.ToList();

			log?.LogInformation("{0} steps for database migration needed.", this.neededMigrations.Count);
		}
	}
}
