/*
 * Keeps named JSON objects in a config file beside the executing assembly. Each call reads the
 * whole file again, and SetValue reads, replaces one entry and writes the whole file back under a
 * lock on the instance, so concurrent SetValue calls within this instance do not drop each other's
 * entries. The Settings property reads the "Settings" entry on every access.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Fenvaza.Velox.Services.SettingsService
{
    public class SettingsService : ISettingsService
    {
        private string fileName { get { return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Fenvaza.Velox.config.json"); } }

        public Settings Settings => GetValue<Settings>("Settings");

        public bool HasValue(string key)
        {
            Dictionary<string, JObject> config = Read();

            return config.ContainsKey(key);
        }

        public T GetValue<T>(string key)
        {
            Dictionary<string, JObject> config = Read();
            // A missing key throws KeyNotFoundException, so call HasValue first when the entry may
            // be absent.
            JObject val = config[key];
            return val.ToObject<T>();
        }

        public void SetValue<T>(string key, T value)
        {
            lock (this)
            {
                Dictionary<string, JObject> config = Read();

                // Values are stored as JObject, so a value that serializes to a primitive or an
                // array makes FromObject throw.
                config[key] = JObject.FromObject(value);
                Write(config);
            }
        }

        private Dictionary<string, JObject> Read()
        {
            lock (this)
            {
                // A missing file reads as an empty configuration; the first SetValue creates the
                // file.
                if (File.Exists(fileName))
                {
                    Dictionary<string, JObject> config = JsonConvert.DeserializeObject<Dictionary<string, JObject>>(File.ReadAllText(fileName));
                    return config;
                }
                else
                {
                    return new Dictionary<string, JObject>();
                }
            }
        }

        private void Write(Dictionary<string, JObject> config)
        {
            lock (this)
            {
                File.WriteAllText(fileName, JsonConvert.SerializeObject(config, Formatting.Indented));
            }
        }
    }
}
