/*
 * Declares the platform-specific services the shared code calls: named file storage, asset
 * streams, database and file copies to public storage, keyboard and notifications, translation,
 * sync, and running work in the background or on the UI thread.
 */
using System;
using System.IO;

namespace Selnotor.DataModels.Services
{
    public interface IPlatformTasksService
    {
        void CopyDbToPublicStorage(String dbName);
        void SaveFile(String filename, Byte[] data);
        /// <summary>
        /// Returns the whole file as a byte array, the counterpart of SaveFile for the same
        /// filename.
        /// </summary>
        Byte[] LoadFile(String filename);
        void RenameFile(String oldfilename, String newfilename);
        bool FileExists(String filename);
        String[] Files();
        void DeleteFile(String filename);
        void HideSoftKeyboard();
        void CopyFilesToPublicStorage();
        Stream CreateStreamForAsset(String name);
        void StartBackgroundService();
        void DisplayNotification(CloudMessage msg);
        void PerformFullSync();
        String Translate(String languageKey);
        void InvokeInBackground(Action task);
        void InvokeOnUIThread(Action task);

    }
}
