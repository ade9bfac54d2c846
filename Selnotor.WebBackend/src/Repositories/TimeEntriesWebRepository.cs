/*
 * Binds the date-range repository base to time entries: reads fetch "timeentries" within the
 * user's sync window, and saves and deletes use the inherited POST, PUT and DELETE requests.
 */
using AutoMapper;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;

namespace Selnotor.WebBackend.Repositories
{
    internal sealed class TimeEntriesWebRepository : DateRangeWebRepositoryBase<TimeEntry, Selnotor.Shared.Contracts.API.Messages.TimeEntry>
    {
        public TimeEntriesWebRepository(ICommunicationService communicationService, IUserSettingsService userSettingsService, IMapper mapper)
            : base(communicationService, userSettingsService, mapper)
        {
        }

        public override string RequestResource => "timeentries";
    }
}
