/*
 * Migration step that sets UseOptionalBreaks to true on every amendment in the new realm when the
 * old schema version passes its check.
 */
using Microsoft.Extensions.Logging;
using Realms;
using System;
using System.Linq;
using Selnotor.DataCache.RealmIO.Models;

namespace Selnotor.DataCache.RealmIO.Migrations
{
    internal sealed class AmendmentMigrationStep : IRealmDatabaseMigrationStep
    {
        public ulong FromSchemaVersion => 2;

        public void Migrate(Migration migration, ulong oldSchemaVersion, ILogger? log)
        {
            // The migrator keeps this step only for old versions up to FromSchemaVersion, which is
            // 2, so this check always passes when the step runs. For example, an old version of 3
            // skips the step entirely.
            if (oldSchemaVersion <= 4)
            {
                var amendmentsNew = migration.NewRealm.All<AmendmentCache>();
                var amendmentsOld = migration.OldRealm.All<AmendmentCache>();

                for (var i = 0; i < amendmentsNew.Count(); i++)
                {
                    var newAmendment = amendmentsNew.ElementAt(i);
                    var oldAmendment = amendmentsOld.ElementAt(i);
                    
                    // Inits breaks to true
                    newAmendment.UseOptionalBreaks = true;
                }
            }
        }
        
        public void PostMigrate(Realm realm, ILogger? log) { }
    }
}
