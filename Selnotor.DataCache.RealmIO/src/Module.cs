/*
 * Registers the Realm cache layer with the host. It supplies the AutoMapper map creators, the
 * types to register as singletons (the database service plus one repository per cached model), and
 * a separate list of filter types. Each property builds a new array every time it is read, and
 * Initialize does nothing.
 */
using Selnotor.DataCache.RealmIO.Mappings;
using Selnotor.DataCache.RealmIO.Repositories;
using Selnotor.DataCache.RealmIO.Repositories.Filters;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO
{
    public sealed class Module : IModule
    {
        public IMapCreator[] AutoMapperMappings =>
            new IMapCreator[]
            {
                new CompanyMap(),
                new AmendmentMap(),
                new JobMap(),
                new TimeEntryMap(),
                new TimeEntryTypeMap(),
                new UserInfoMap(),
                new SynchronizationInfoMap(),
                new FileInformationMap()
            };

        /// <summary>
        /// Models that need custom write or delete logic get a dedicated repository subclass. The
        /// rest use the generic Repository, or UnsyncedRepository for SynchronizationInfo, closed
        /// over the domain type and its Realm cache type.
        /// </summary>
        public System.Type[] SingletonTypes => new[]
        {
            typeof(RealmIODatabaseService),
            typeof(Repository<ClockInOut, Models.ClockInOutCache>),
            typeof(CompanyRepository),
            typeof(AmendmentRepository),
            typeof(Repository<AmendmentMessage, Models.AmendmentMessageCache>),
            typeof(CostcenterRepository),
            typeof(JobRepository),
            typeof(Repository<SubCostcenter, Models.SubCostcenterCache>),
            typeof(TimeEntryRepository),
            typeof(Repository<TimeEntryType, Models.TimeEntryTypeCache>),
            typeof(WorkingTimeModelRepository),
            typeof(WorkingTimeRepository),
            typeof(HolidayCalendarRepository),
            typeof(HolidayRepository),
            typeof(Repository<FileInformation, Models.FileInformationCache>),
            typeof(UnsyncedRepository<SynchronizationInfo, Models.SynchronizationInfoCache>),
        };

        /// <summary>
        /// These filter types are kept apart from SingletonTypes, so the host can register them
        /// with a different lifetime.
        /// </summary>
        public System.Type[] Types => new[]
        {
            typeof(TimeEntryFilter),
            typeof(AmendmentFilter),
            typeof(JobFilter),
        };

        /// <summary>
        /// The body is empty, so everything this module contributes comes from the three lists
        /// above.
        /// </summary>
        public void Initialize()
        {
        }
    }
}
