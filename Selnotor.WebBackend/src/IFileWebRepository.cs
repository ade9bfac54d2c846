/*
 * Contract for file storage: store new data with its metadata, replace a file's data, fetch its
 * bytes, or delete it.
 */
using System;
using System.Threading.Tasks;
using Selnotor.DataModels.Models;

namespace Selnotor.WebBackend
{
    public interface IFileWebRepository
    {
        Task<FileInformation> Store(FileInformation fileInformation, byte[] data);
        Task<FileInformation> Update(Guid id, byte[] data);
        Task<byte[]> Retrieve(Guid id);
        Task Delete(Guid id);
    }
}
