/*
 * Stores two sync ranges, in days, in the cross-platform settings store under fixed keys. Reads
 * fall back to 365 and 90 when nothing is stored.
 */
using Plugin.Settings;
using Selnotor.DataModels.Services;

namespace Selnotor.BusinessLayer.Services
{
    public sealed class UserSettingsService : IUserSettingsService
    {
        private static readonly string SyncFromDaysKey = "SyncFromDays";
        private static readonly string SyncToDaysKey = "SyncToDays";

        public int SyncFromDays
        {
            get { return CrossSettings.Current.GetValueOrDefault(SyncFromDaysKey, 365); }

            set {
                    // Negative values are rejected with ArgumentOutOfRangeException before
                    // anything is stored; zero is allowed.
                    if(value < 0)
                    {
                        throw new System.ArgumentOutOfRangeException(nameof(value));
                    }

                    CrossSettings.Current.AddOrUpdateValue(SyncFromDaysKey, value);
                }
        }

        public int SyncToDays
        {
            get { return CrossSettings.Current.GetValueOrDefault(SyncToDaysKey, 90); }

            set {
                    if(value < 0)
                    {
                        throw new System.ArgumentOutOfRangeException(nameof(value));
                    }

                    CrossSettings.Current.AddOrUpdateValue(SyncToDaysKey, value);
                }
        }
    }
}
