/*
 * Binds the date-range repository base to time entry types: reads fetch "timeentrytypes" within
 * the user's sync window, and saves and deletes use the inherited POST, PUT and DELETE requests.
 */
using AutoMapper;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;

namespace Selnotor.WebBackend.Repositories
{
    internal sealed class TimeEntryTypesWebRepository: DateRangeWebRepositoryBase<TimeEntryType, Selnotor.Shared.Contracts.API.Messages.TimeEntryType>
    {
        public TimeEntryTypesWebRepository(ICommunicationService communicationService, IUserSettingsService userSettingsService, IMapper mapper)
            :base(communicationService, userSettingsService, mapper)
        {
        }

        public override string RequestResource => "timeentrytypes";
    }
}
