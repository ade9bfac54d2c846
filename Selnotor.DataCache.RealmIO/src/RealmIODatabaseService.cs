/*
 * Opens the per-user Realm database at schema version 6. Older files are migrated, and if opening
 * fails the file is deleted and recreated. Each OpenSession builds a configuration from the
 * logged-in user's server and username, opens the Realm, and wraps it in a session context that
 * the caller must dispose. Schema migration runs inside Realm's callback, which stores the
 * migrator in a field; OpenRealm then runs the post-migration work on the fully opened Realm and
 * clears the field. Every opened Realm forwards its change notifications as data-changed events,
 * and any user state change runs Cleanup.
 */
using Microsoft.Extensions.Logging;
using Realms;
using System;
using Selnotor.DataCache.RealmIO.Migrations;
using Selnotor.DataModels.Services;
using Selnotor.Shared.Core.Helpers;

namespace Selnotor.DataCache.RealmIO
{
    internal class RealmIODatabaseService : DataChangedBase, IRealmIODatabaseService
    {
        /// <summary>
        /// Realm compares this value with the version stored in the file. Raising it makes every
        /// older file go through MigrationCallback the next time it is opened.
        /// </summary>
        private const int CurrentDbVersion = 6;

        private readonly IPlatformTasksService platformTasksService;
        private readonly IUserService userService;
        private RealmDatabaseMigrator migrator;
        private readonly ILogger<RealmIODatabaseService> log;

        public RealmIODatabaseService(IUserService userService, IPlatformTasksService platformTasksService, ILoggerFactory logProvider)
        {
            this.log = logProvider.CreateLogger<RealmIODatabaseService>();
            this.userService = userService;
            this.platformTasksService = platformTasksService;

            // Cleanup opens a session for whoever is logged in after the change. When nobody is,
            // the SystemException from DatabaseName is swallowed there.
            this.userService.StateChanged += (sender, state) => this.Cleanup();
        }

        public IRealmIODatabaseSessionContext OpenSession()
        {
            // Resetting the field here stops a migrator left over from an earlier open from
            // running post-migration on a Realm that did not migrate in this call.
            this.migrator = null;
            var databaseName = this.DatabaseName;
            log.LogDebug("Creating/Opening realm database '{0}'.", databaseName);

            // Because ShouldDeleteIfMigrationNeeded is false, Realm calls MigrationCallback
            // instead of discarding the data. Failures there surface as exceptions caught below.
            var realmConfiguration = new RealmConfiguration(databaseName)
            {
                SchemaVersion = CurrentDbVersion,
                MigrationCallback = MigrationCallback,
                ShouldDeleteIfMigrationNeeded = false,
            };

            Realm realm;
            try
            {
                realm = OpenRealm(realmConfiguration);
            }
            catch (Exception ex)
            {
                log.LogError(ex, "Error opening database '{0}'.", databaseName);
                log.LogError(ex, "Removing old database '{0}' and creating fresh one.", databaseName);
                // Deleting the file discards all cached data for this user. The second OpenRealm
                // is not guarded, so a repeated failure reaches the caller.
                Realm.DeleteRealm(realmConfiguration);
                realm = OpenRealm(realmConfiguration);
            }

            return new RealmDatabaseSessionContext(databaseName, realm, this.platformTasksService);
        }

        /// <summary>
        /// Database is per user.
        /// </summary>
        public string DatabaseName
        {
            // Each server and username pair maps to its own file. Throwing SystemException lets
            // Cleanup tell the logged-out case apart.
            get
            {
                if (!userService.LoggedIn)
                    throw new SystemException("No user logged in.");

                // SelnotorDB_{onserver}_{username}
                return $"SelnotorDB_{RegexHelper.ToOnlyLettersNumbersAndUnderline(userService.User.OnServer, "_")}_{RegexHelper.ToOnlyLettersNumbersAndUnderline(userService.User.Username, "_")}.realm";
            }
        }

        /// <summary>
        /// A full session is opened, including any pending migration, just to obtain the Realm and
        /// configuration that RemoveDatabase needs.
        /// </summary>
        public void RemoveCurrentUserDatabase()
        {
            using (var session = OpenSession())
            {
                session.RemoveDatabase();
            }
        }

        public void CopyCurrentUserDatabaseToExternalStorage()
        {
            using (var session = OpenSession())
            {
                session.CopyDbToExternalStorage();
            }
        }

        private Realm OpenRealm(RealmConfiguration configuration)
        {
            var realm = Realm.GetInstance(configuration);
            // Each opened instance subscribes separately, so a change made through any session
            // raises OnDataChanged.
            realm.RealmChanged += (sender, args) => this.OnDataChanged();

            // The migrator is non-null only when MigrationCallback ran during the GetInstance call
            // just above.
            if (this.migrator != null)
            {
                // Post-migration work needs a fully opened Realm, which the migration callback
                // does not provide. If it fails, the Realm is closed so the file can be deleted.
                try
                {
                    this.migrator.RunPostMigration(realm);
                }
                catch
                {
                    realm.Dispose();
                    throw;
                }
                // The field is cleared only on success; a failed post-migration leaves it set
                // until the next OpenSession resets it.
                this.migrator = null;
            }
            return realm;
        }

        private void MigrationCallback(Migration migration, ulong oldSchemaVersion)
        {
            // Realm invokes this callback synchronously from inside GetInstance, before OpenRealm
            // checks the field.
            this.migrator = new Migrations.RealmDatabaseMigrator(migration, oldSchemaVersion, log);
            this.migrator.RunMigration();
        }

        public void Cleanup()
        {
            try
            {
                using (var session = OpenSession())
                {
                    session.Cleanup();
                }
            }
            catch (SystemException) // no user logged in
            {
            }
        }
    }
}
