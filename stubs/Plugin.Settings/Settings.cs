// Stand-in for Xam.Plugins.Settings: CrossSettings, kept as JSON files in the app's data folder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue, string fileName = null);
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        bool AddOrUpdateValue<T>(string key, T value, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
        void Remove(string key, string fileName = null);
        void Clear(string fileName = null);
        bool Contains(string key, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();
    }

    // Reads the file on every call, so a change of data folder is seen at once.
    internal class SettingsImplementation : ISettings
    {
        private readonly object _lock = new object();

        private static string PathOf(string fileName) => Path.Combine(FileSystem.AppDataDirectory, (fileName ?? "Settings") + ".json");

        private static Dictionary<string, JsonElement> Load(string path) => File.Exists(path)
            ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
            : new Dictionary<string, JsonElement>();

        public T GetValueOrDefault<T>(string key, T defaultValue, string fileName = null)
        {
            lock (_lock)
            {
                return Load(PathOf(fileName)).TryGetValue(key, out var value) ? value.Deserialize<T>() : defaultValue;
            }
        }

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null) => GetValueOrDefault<string>(key, defaultValue, fileName);

        public bool AddOrUpdateValue<T>(string key, T value, string fileName = null)
        {
            lock (_lock)
            {
                var path = PathOf(fileName);
                var values = Load(path);
                var element = JsonSerializer.SerializeToElement(value);
                if (values.TryGetValue(key, out var old) && old.GetRawText() == element.GetRawText())
                {
                    return false;
                }
                values[key] = element;
                File.WriteAllText(path, JsonSerializer.Serialize(values));
                return true;
            }
        }

        public bool AddOrUpdateValue(string key, string value, string fileName = null) => AddOrUpdateValue<string>(key, value, fileName);

        public void Remove(string key, string fileName = null)
        {
            lock (_lock)
            {
                var path = PathOf(fileName);
                var values = Load(path);
                if (values.Remove(key))
                {
                    File.WriteAllText(path, JsonSerializer.Serialize(values));
                }
            }
        }

        public void Clear(string fileName = null)
        {
            lock (_lock)
            {
                File.Delete(PathOf(fileName));
            }
        }

        public bool Contains(string key, string fileName = null)
        {
            lock (_lock)
            {
                return Load(PathOf(fileName)).ContainsKey(key);
            }
        }
    }
}
