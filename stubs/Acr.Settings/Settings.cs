// Stand-in for Acr.Settings: the settings store, kept as text (objects as JSON) in a file in the
// app's data folder on the device.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Acr.Settings
{
    public interface ISettings
    {
        T Get<T>(string key, T defaultValue = default(T));
        void Set<T>(string key, T value);
        void Remove(string key);
    }

    public class SettingsImpl : ISettings
    {
        private readonly string _path = Path.Combine(Android.App.Application.Context.FilesDir.Path, "settings.json");
        private readonly Dictionary<string, string> _values;

        public SettingsImpl()
        {
            _values = File.Exists(_path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(_path))
                : new Dictionary<string, string>();
        }

        public T Get<T>(string key, T defaultValue = default(T))
        {
            string text;
            lock (_values)
                if (!_values.TryGetValue(key, out text) || text == null)
                    return defaultValue;
            return typeof(T) == typeof(string) ? (T)(object)text : JsonConvert.DeserializeObject<T>(text);
        }

        public void Set<T>(string key, T value)
        {
            lock (_values)
            {
                _values[key] = value == null ? null : value as string ?? JsonConvert.SerializeObject(value);
                Save();
            }
        }

        public void Remove(string key)
        {
            lock (_values)
            {
                _values.Remove(key);
                Save();
            }
        }

        // Written whole, then moved over the old file, so a process killed while saving keeps the last store.
        private void Save()
        {
            File.WriteAllText(_path + ".new", JsonConvert.SerializeObject(_values, Formatting.Indented));
            File.Move(_path + ".new", _path, true);
        }
    }
}
