/*
 * Holds one opened Realm for a named database file, together with the platform service used to
 * copy that file out. Dispose closes the Realm and then compacts its file. RemoveDatabase closes
 * the Realm and deletes the file described by the same configuration.
 */
using Realms;
using Selnotor.DataModels.Services;

namespace Selnotor.DataCache.RealmIO
{
    internal class RealmDatabaseSessionContext : IRealmIODatabaseSessionContext
    {
        private readonly IPlatformTasksService platformTasksService;

        public RealmDatabaseSessionContext(string dbName, Realm realm, IPlatformTasksService platformTasksService)
        {
            this.platformTasksService = platformTasksService;
            this.Realm = realm;
            this.DatabaseName = dbName;
        }

        public Realm Realm { get; }

        public string DatabaseName { get; }

        public void Cleanup() { }

        /// <summary>
        /// The instance is closed first because Realm refuses to delete a file that still has an
        /// open instance.
        /// </summary>
        public void RemoveDatabase()
        {
            this.Realm.Dispose();
            Realm.DeleteRealm(this.Realm.Config);
        }

        public void CopyDbToExternalStorage()
        {
            // Only the file name is passed, so the platform service must locate the file by that
            // name.
            this.platformTasksService.CopyDbToPublicStorage(this.DatabaseName);
        }

        public void Dispose()
        {
            this.Realm.Dispose();
            // Compaction runs after Dispose because it needs the file to have no open instance.
            // The configuration is still read from the disposed object.
            Realm.Compact(this.Realm.Config);
        }
    }
}
