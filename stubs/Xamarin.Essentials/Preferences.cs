// Stand-in for Xamarin.Essentials.Preferences: string, int and bool values kept in the phone's
// DataFolder/preferences.json, written on each Set, so they survive a restart.
using System.IO;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object gate = new object();
        static JObject values;
        static string loadedFrom;

        public static string Get(string key, string defaultValue) => Read(key, defaultValue);
        public static int Get(string key, int defaultValue) => Read(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue);

        public static void Set(string key, string value) => Write(key, value);
        public static void Set(string key, int value) => Write(key, value);
        public static void Set(string key, bool value) => Write(key, value);

        static T Read<T>(string key, T defaultValue)
        {
            lock (gate)
                return Load().TryGetValue(key, out var token) ? token.ToObject<T>() : defaultValue;
        }

        // A null string removes the key, so the next Get answers its default.
        static void Write(string key, object value)
        {
            lock (gate)
            {
                var all = Load();
                if (value == null)
                    all.Remove(key);
                else
                    all[key] = JToken.FromObject(value);
                File.WriteAllText(loadedFrom, all.ToString());
            }
        }

        // Read again whenever the phone's data folder has changed.
        static JObject Load()
        {
            var path = Path.Combine(PhoneState.DataFolder, "preferences.json");
            if (path != loadedFrom)
            {
                values = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
                loadedFrom = path;
            }
            return values;
        }
    }
}
