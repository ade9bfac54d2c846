/*
 * Amendment access over a repository, plus queuing of uploads. Reads pass straight to the
 * repository, and open amendments are selected through a filter resolved from the MvvmCross IoC
 * container and set to AmendmentStatus.Open. Save stamps one UTC time, writes the amendment, then
 * queues an AmendmentUploadSyncTask on the sync service. The methods contain no await, so each
 * does its work synchronously and returns a completed task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selnotor.BusinessLayer.Services.SyncTasks;
using Selnotor.DataCache;
using Selnotor.DataCache.Repositories.Filters;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;

namespace Selnotor.BusinessLayer.Services
{
    public sealed class AmendmentsService : IAmendmentsService
    {
        private readonly IRepository<Amendment> amendmentsRepository;
        private readonly ISyncService syncService;

        public AmendmentsService(
            IRepository<Amendment> amendmentsRepository,
            ISyncService syncService)
        {
            this.amendmentsRepository = amendmentsRepository;
            this.syncService = syncService;
        }

        public async Task<List<Amendment>> GetAll()
            => amendmentsRepository.GetAll().ToList();

        /// <summary>
        /// "Open" means status AmendmentStatus.Open. A fresh filter is resolved for each call.
        /// </summary>
        public async Task<List<Amendment>> GetOpen()
        {
            var filter = MvvmCross.Mvx.IoCProvider.Resolve<IFilterAmendment>();
            filter.Status = AmendmentStatus.Open;
            return amendmentsRepository.Get(filter);
        }

        public async Task<Amendment> Get(Guid id) 
            => amendmentsRepository.Get(id);

        public async Task Save(Amendment amendment)
        {
            var now = DateTime.UtcNow;
            amendment.LastModified = now;
            // A rejected amendment must have at least one message, since Last() throws on an empty
            // list; the newest message gets the same timestamp as the amendment.
            if (amendment.Status == AmendmentStatus.Rejected)
                amendment.Messages.Last().LastModified = now;

            amendmentsRepository.Write(amendment);

            // Each save queues a new task, and only after the write has returned.
            var task = new AmendmentUploadSyncTask();
            this.syncService.AddTask(task);
        }

        public async Task<int> OpenCount()
        {
            // Uses the same filter as GetOpen, so the count matches that list's length.
            var filter = MvvmCross.Mvx.IoCProvider.Resolve<IFilterAmendment>();
            filter.Status = AmendmentStatus.Open;
            return amendmentsRepository.Count(filter);
        }
    }
}
