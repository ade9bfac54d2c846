using System;

namespace Selnotor.DataCache
{
    /// <summary>
    /// Should implement opening of a connection to the database.
    /// IDisposable should both save the database to disk if the database is writable and close the connection
    /// </summary>
    public interface IDatabaseSessionContext : IDisposable
    {
        /// <summary>
        /// Contains the path to the database on device
        /// </summary>
        string DatabaseName { get; }

        /// <summary>
        /// Should be called in case of an error.
        /// Closes the connection without saving it to the external storage and cleans up memory without reopening a new connection
        /// </summary>
        void Cleanup();

        /// <summary>
        /// Removes the current database file from the database directory
        /// </summary>
        void RemoveDatabase();

        /// <summary>
        /// Saves the database to the external storage
        /// </summary>
        void CopyDbToExternalStorage();
    }
}
