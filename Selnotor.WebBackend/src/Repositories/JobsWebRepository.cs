/*
 * Binds the date-range repository base to jobs, so reads fetch the "jobs" resource within the
 * user's sync window and saves and deletes use the inherited request logic.
 */
using AutoMapper;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;

namespace Selnotor.WebBackend.Repositories
{
    internal sealed class JobsWebRepository : DateRangeWebRepositoryBase<Job, Selnotor.Shared.Contracts.API.Messages.Job>
    {
        public JobsWebRepository(ICommunicationService communicationService, IUserSettingsService userSettingsService, IMapper mapper)
            :base(communicationService, userSettingsService, mapper)
        {
        }

        public override string RequestResource => "jobs";
    }
}
