using System.Linq;

namespace Selnotor.DataCache
{
    /// <summary>
    /// Session-independent operations on the current user's database; it also raises DataChanged
    /// because it extends IDataChanged.
    /// </summary>
    public interface IDatabaseService : IDataChanged
    {
        /// <summary>
        /// The relative path on the databases directory to the database file
        /// </summary>
        string DatabaseName { get; }

        /// <summary>
        /// Removes the database file for the current user from the external storage
        /// </summary>
        void RemoveCurrentUserDatabase();

        /// <summary>
        /// Copys the users database file to the external storage
        /// </summary>
        void CopyCurrentUserDatabaseToExternalStorage();
    }
}
