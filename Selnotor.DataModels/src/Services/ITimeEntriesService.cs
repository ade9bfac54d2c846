/*
 * Declares asynchronous time-entry access in which CreateNew and GetById return an edit context,
 * not a bare entry.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Selnotor.DataModels.Contexts;
using Selnotor.DataModels.Models;

namespace Selnotor.DataModels.Services
{
    public interface ITimeEntriesService
    {
        Task<ICreateOrEditTimeEntryContext> CreateNew(DateTime forTime, bool productive);
        /// <summary>
        /// Save and Delete accept any number of entries in one call, while Get limits results to
        /// the fromDate–toDate range.
        /// </summary>
        Task Save(params TimeEntry[] entries);
        Task Delete(params TimeEntry[] entries);

        Task<IEnumerable<TimeEntry>> GetAll();
        Task<IEnumerable<TimeEntry>> Get(DateTime fromDate, DateTime toDate);
        Task<ICreateOrEditTimeEntryContext> GetById(Guid id);
    }
}
