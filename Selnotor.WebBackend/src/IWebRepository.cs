/*
 * Generic contract for a reference-type record: fetch all records, save a batch and get records
 * back, and delete by Guid.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Selnotor.WebBackend
{
    public interface IWebRepository<TData>
        where TData : class
    {
        Task<TData[]> RequestData();
        Task<TData[]> SaveData(IEnumerable<TData> data);
        Task<Guid[]> DeleteData(IEnumerable<Guid> data);
    }
}
