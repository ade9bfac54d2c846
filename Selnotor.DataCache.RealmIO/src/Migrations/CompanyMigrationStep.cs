/*
 * Migration step that gives every company in the new realm a new settings object when the database
 * comes from schema version 1 or below.
 */
using Microsoft.Extensions.Logging;
using Realms;
using System;
using System.Linq;
using Selnotor.DataCache.RealmIO.Models;

namespace Selnotor.DataCache.RealmIO.Migrations
{
    internal sealed class CompanyMigrationStep : IRealmDatabaseMigrationStep
    {
        public ulong FromSchemaVersion => 1;

        public void Migrate(Migration migration, ulong oldSchemaVersion, ILogger? log)
        {
            // With the migrator's filter, this step runs only for old versions 0 and 1, which is
            // the same range this check admits.
            if (oldSchemaVersion <= 1)
            {
                var newCompanies = migration.NewRealm.All<CompanyCache>();
                var oldCompanies = migration.OldRealm.All<CompanyCache>();

                for (var i = 0; i < newCompanies.Count(); i++)
                {
                    var newModel = newCompanies.ElementAt(i);
                    var oldModel = oldCompanies.ElementAt(i);
                    
                    // Makes this company's entries timeSlice of 15 (was default before)
                    newModel.Settings = new CompanySettingsCache { ClockInOutTimeSlice = 15 };
                }
            }
        }
        
        public void PostMigrate(Realm realm, ILogger? log) { }
    }
}
