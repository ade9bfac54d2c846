/*
 * Writes bytes to a platform download folder, optionally opening the file.
 */
namespace Selnotor.DataModels.Services
{
    public interface IPlatformFileService
    {
        void WriteToDownloadDirectory(string fileName, byte[] contentBytes, bool openAfterWrite);
    }
}
