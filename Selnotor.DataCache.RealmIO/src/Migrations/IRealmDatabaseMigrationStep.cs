using System.Linq;
using Microsoft.Extensions.Logging;
using Realms;
using Selnotor.DataCache.RealmIO.Models;

namespace Selnotor.DataCache.RealmIO.Migrations
{
    /// <summary>
    /// One step per schema version; FromSchemaVersion selects which step handles a given old
    /// version. Migrate runs inside Realm's migration, then PostMigrate works on the opened realm
    /// to adjust the result.
    /// </summary>
    internal interface IRealmDatabaseMigrationStep
    {
        /// <summary>
        /// Which schema version does this migration (specifically) migrate *from*
        /// </summary>
        public ulong FromSchemaVersion { get; }

        /// <summary>
        /// Method that gets called when realm detects model mismatch and 
        /// attempts to migration data from the current schema version in the Realm.
        /// </summary>
        void Migrate(Migration migration, ulong oldSchemaVersion, ILogger log);

        /// <summary>
        /// Method that gets called after the migration is done in Migrate(), 
        /// and allows for modifying the result of the migration as needed.
        /// </summary>
        void PostMigrate(Realm realm, ILogger log);
    }
}
