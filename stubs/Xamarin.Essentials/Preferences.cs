// Stand-in for Xamarin.Essentials.Preferences: string, int and bool values kept in the phone's
// DataFolder/preferences.json, written on each Set, so they survive a restart.
using System.IO;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly PhoneFile file = new PhoneFile("preferences.json");

        public static string Get(string key, string defaultValue) => file.Read(key, defaultValue);
        public static int Get(string key, int defaultValue) => file.Read(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => file.Read(key, defaultValue);

        public static void Set(string key, string value) => file.Write(key, value);
        public static void Set(string key, int value) => file.Write(key, value);
        public static void Set(string key, bool value) => file.Write(key, value);
    }

    // One JSON file of values in the phone's data folder (Preferences, SecureStorage).
    internal class PhoneFile
    {
        readonly object gate = new object();
        readonly string name;
        JObject values;
        string loadedFrom;

        internal PhoneFile(string name) => this.name = name;

        internal T Read<T>(string key, T defaultValue)
        {
            lock (gate)
                return Load().TryGetValue(key, out var token) ? token.ToObject<T>() : defaultValue;
        }

        // A null string removes the key, so the next Get answers its default.
        internal void Write(string key, object value)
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
        JObject Load()
        {
            var path = Path.Combine(PhoneState.DataFolder, name);
            if (path != loadedFrom)
            {
                values = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
                loadedFrom = path;
            }
            return values;
        }
    }
}
