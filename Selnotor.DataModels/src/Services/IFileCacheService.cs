/*
 * A Guid-keyed byte cache with lists of all, locked and deleted entries. Add, get, delete, purge
 * and cleanup are async, while lock and unlock are synchronous.
 */
using System;
using System.Threading.Tasks;

namespace Selnotor.DataModels.Services
{
    public interface IFileCacheService
    {
        Guid[] Files { get; }
        Guid[] LockedFiles { get; }
        Guid[] DeletedFiles { get; }

        Task Add(Guid id, byte[] data);
        Task<byte[]> Get(Guid id);
        Task Delete(Guid id);
        Task PurgeDeleted();

        void Lock(Guid id);
        void Unlock(Guid id);

        Task Cleanup();
    }
}
