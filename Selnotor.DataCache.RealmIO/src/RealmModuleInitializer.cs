/*
 * Registers the seventeen cache model types as Realm's default schema types.
 */
using Realms;
using Realms.Schema;
using Selnotor.DataCache.RealmIO.Models;

internal class RealmModuleInitializer
{
    /// <summary>
    /// Preserve stops the linker from trimming this method away.
    /// </summary>
    [Preserve]
    public static void Initialize()
    {
        // A cache type missing from this list is left out of the default schema, so new cache
        // models must be added here.
        RealmSchema.AddDefaultTypes(new[]
        {
            typeof(AmendmentCache),
            typeof(AmendmentMessageCache),
            typeof(ClockInOutCache),
            typeof(CompanyCache),
            typeof(CompanySettingsCache),
            typeof(CostcenterCache),
            typeof(FileInformationCache),
            typeof(HolidayCache),
            typeof(HolidayCalendarCache),
            typeof(JobCache),
            typeof(SubCostcenterCache),
            typeof(SynchronizationInfoCache),
            typeof(TimeEntryCache),
            typeof(TimeEntryTypeCache),
            typeof(UserInfoCache),
            typeof(WorkingTimeCache),
            typeof(WorkingTimeModelCache)
        });
    }
}
