/*
 * Supplies this backend's registrations through IModule: an array of AutoMapper map creators for
 * the data models, and an array of the service and web repository types exposed as SingletonTypes.
 * Both getters build a new array on every read, so a caller that changes a returned array doesn't
 * affect later reads. Initialize has no work to do.
 */
using System;
using AutoMapper;
using Selnotor.DataModels;
using Selnotor.WebBackend.Mappings;
using Selnotor.WebBackend.Repositories;
using Selnotor.WebBackend.Services;

namespace Selnotor.WebBackend
{
    public sealed class Module : IModule
    {
        #region IModule members

        public IMapCreator[] AutoMapperMappings
        {
            get
            {
                // Nine map creators; a new model mapping has to be added to this array to be part
                // of the returned set.
                return new IMapCreator[]
                       {
                               new CompanyMap(),
                               new AmendmentMap(),
                               new JobMap(),
                               new TimeEntryMap(),
                               new TimeEntryTypeMap(),
                               new UserInfoMap(),
                               new FileInformationMap(),
                               new UserInformationMap(),
                               new DeviceMap()
                       };
            }
        }

        public Type[] SingletonTypes
        {
            get
            {
                // Eleven types: the two services that handle login and requests, plus the web
                // repositories. CommunicationService takes IUserService, ILoggerFactory and
                // IAppSettingsService through its constructor.
                return new[]
                       {
                               typeof(OAuth2Service),
                               typeof(CommunicationService),
                               typeof(AmendmentsWebRepository),
                               typeof(CompaniesWebRepository),
                               typeof(DeviceWebRepository),
                               typeof(JobsWebRepository),
                               typeof(TimeEntriesWebRepository),
                               typeof(TimeEntryTypesWebRepository),
                               typeof(UserInformationRepository),
                               typeof(FileWebRepository),
                               typeof(ReportWebRepository)
                       };
            }
        }

        public Type[] Types { get; }

        public void Initialize()
        {
            // nothing to do here
        }

        #endregion
    }
}
