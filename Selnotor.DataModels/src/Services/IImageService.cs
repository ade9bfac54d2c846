/*
 * Image storage by Guid: fetch bytes or metadata, add bytes in a given format, delete, and a
 * synchronous commit.
 */
using System;
using System.Threading.Tasks;
using Selnotor.DataModels.Models;

namespace Selnotor.DataModels.Services
{
    public interface IImageService
    {
        Task<byte[]> Get(Guid id);

        Task<FileInformation> GetInformation(Guid id);

        Task<FileInformation> Add(Guid id, byte[] data, ImageFormat format);

        Task Delete(Guid id);

        void CommitChanges();
    }
}
