/*
 * Reads and writes a single string value in the platform settings store through the
 * Plugin.Settings abstraction, returning an empty string while nothing has been saved.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Selnotor.BusinessLayer.Helpers
{
    public static class Settings
    {
        private static readonly string SettingsDefault = string.Empty;

        private const string SettingsKey = "settings_key";

        /// <summary>
        /// Resolved again on each access rather than held, so every read and write goes to
        /// CrossSettings.Current.
        /// </summary>
        private static ISettings AppSettings => CrossSettings.Current;

        public static string GeneralSettings
        {
            get => AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault);
            set => AppSettings.AddOrUpdateValue(SettingsKey, value);
        }
    }
}
