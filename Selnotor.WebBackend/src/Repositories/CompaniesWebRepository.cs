/*
 * Binds the date-range repository base to companies, so reads fetch the "companies" resource
 * within the user's sync window and saves and deletes reuse the inherited POST, PUT and DELETE
 * logic.
 */
using AutoMapper;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;

namespace Selnotor.WebBackend.Repositories
{
    internal sealed class CompaniesWebRepository : DateRangeWebRepositoryBase<Company, Selnotor.Shared.Contracts.API.Messages.Company>
    {
        public CompaniesWebRepository(ICommunicationService communicationService, IUserSettingsService userSettingsService, IMapper mapper)
            : base(communicationService, userSettingsService, mapper)
        {
        }

        public override string RequestResource => "companies";
    }
}
