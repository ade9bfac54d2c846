/*
 * Asynchronous access to amendments: all of them, the open ones, one by id, saving, and a count of
 * open ones.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Selnotor.DataModels.Models;

namespace Selnotor.DataModels.Services
{
    public interface IAmendmentsService
    {
        Task<List<Amendment>> GetAll();

        Task<List<Amendment>> GetOpen();

        Task<Amendment> Get(Guid id);

        Task Save(Amendment amendment);

        Task<int> OpenCount();
    }
}
