/*
 * Declares two settable integer day counts named SyncFromDays and SyncToDays.
 */
namespace Selnotor.DataModels.Services
{
    public interface IUserSettingsService
    {
        int SyncFromDays { get; set; }
        int SyncToDays { get; set; }
    }
}
