// Stand-in for Xamarin.Essentials.SecureStorage, the device's keystore-backed store: string values kept
// apart from the preferences, in the phone's DataFolder/securestorage.json (the encryption is not rebuilt).
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly PhoneFile file = new PhoneFile("securestorage.json");

        public static Task<string> GetAsync(string key) => Task.FromResult(file.Read<string>(key, null));

        public static Task SetAsync(string key, string value)
        {
            file.Write(key, value ?? throw new ArgumentNullException(nameof(value)));
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            bool had = file.Read<string>(key, null) != null;
            file.Write(key, null);
            return had;
        }
    }
}
