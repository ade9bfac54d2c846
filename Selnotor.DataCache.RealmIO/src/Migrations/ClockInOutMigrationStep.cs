/*
 * Migration step that sets Type to 0 on every clock-in/out record in the new realm when the
 * database comes from schema version 2 or below.
 */
using Microsoft.Extensions.Logging;
using Realms;
using System;
using System.Linq;
using Selnotor.DataCache.RealmIO.Models;

namespace Selnotor.DataCache.RealmIO.Migrations
{
    internal sealed class ClockInOutMigrationStep : IRealmDatabaseMigrationStep
    {
        public ulong FromSchemaVersion => 2;

        public void Migrate(Migration migration, ulong oldSchemaVersion, ILogger? log)
        {
            if (oldSchemaVersion <= 2)
            {
                var clocksNew = migration.NewRealm.All<ClockInOutCache>();
                var clocksOld = migration.OldRealm.All<ClockInOutCache>();

                // Records are paired with the old realm by position. The loop bound comes from the
                // new realm, and Count() is evaluated again on each pass.
                for (var i = 0; i < clocksNew.Count(); i++)
                {
                    var newModel = clocksNew.ElementAt(i);
                    var oldModel = clocksOld.ElementAt(i);
                    
                    // Inits all to costcenter
                    newModel.Type = 0;
                }
            }
        }
        
        public void PostMigrate(Realm realm, ILogger? log) { }
    }
}
