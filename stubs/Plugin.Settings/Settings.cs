// Stand-in for Xam.Plugins.Settings (Plugin.Settings, not served here): CrossSettings.Current, typed
// values kept by key in a file in the app's data folder, so they outlive a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Only string, int and DateTime values are offered here, while the plugin's ISettings also has
    /// overloads for other value types such as bool, long and double.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
        DateTime GetValueOrDefault(string key, DateTime defaultValue);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, int value);
        bool AddOrUpdateValue(string key, DateTime value);
        void Remove(string key);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        private static readonly object Sync = new object();
        private static ISettings current;

        /// <summary>The app's data folder; the host points it at the app's files folder.</summary>
        public static string DataFolder { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Selnotor");

        /// <summary>The settings of the current data folder, read from its file on first use.</summary>
        public static ISettings Current
        {
            get
            {
                lock (Sync)
                {
                    var path = Path.Combine(DataFolder, "settings.json");
                    // Unlike the plugin, which keeps one instance for the whole process, a new
                    // FileSettings is made whenever DataFolder points elsewhere, and it reads that
                    // folder's own file.
                    if (!(current is FileSettings file) || file.Path != path)
                    {
                        current = new FileSettings(path);
                    }
                    return current;
                }
            }
        }
    }

    internal sealed class FileSettings : ISettings
    {
        private readonly Dictionary<string, string> values;

        public FileSettings(string path)
        {
            Path = path;
            // Values live in one JSON file of string pairs, read once here, rather than in the
            // platform's preference store that the plugin uses; a file that does not parse as such
            // a map makes this constructor throw.
            values = File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                : new Dictionary<string, string>();
        }

        public string Path { get; }

        public string GetValueOrDefault(string key, string defaultValue) => Get(key, defaultValue, s => s);

        public int GetValueOrDefault(string key, int defaultValue)
            => Get(key, defaultValue, s => int.Parse(s, CultureInfo.InvariantCulture));

        public DateTime GetValueOrDefault(string key, DateTime defaultValue)
            => Get(key, defaultValue, s => DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));

        public bool AddOrUpdateValue(string key, string value) => Set(key, value);

        public bool AddOrUpdateValue(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public bool AddOrUpdateValue(string key, DateTime value) => Set(key, value.ToString("o", CultureInfo.InvariantCulture));

        public void Remove(string key)
        {
            lock (values)
            {
                if (values.Remove(key))
                {
                    Save();
                }
            }
        }

        private T Get<T>(string key, T defaultValue, Func<string, T> parse)
        {
            lock (values)
            {
                return values.TryGetValue(key, out var value) && value != null ? parse(value) : defaultValue;
            }
        }

        private bool Set(string key, string value)
        {
            lock (values)
            {
                values[key] = value;
                Save();
            }
            return true;
        }

        private void Save()
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
            File.WriteAllText(Path, JsonSerializer.Serialize(values));
        }
    }
}
