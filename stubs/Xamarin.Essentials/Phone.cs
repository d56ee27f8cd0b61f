// Stand-in for Xamarin.Essentials' AppInfo, DeviceInfo, FileSystem, MainThread and Launcher,
// answering from the stand-in phone.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string PackageName { get; internal set; } = "com.rentalix.droid";
        public static string VersionString { get; internal set; } = "1.0";
        public static string BuildString { get; internal set; } = "1";
    }

    public static class DeviceInfo
    {
        public static string Model { get; internal set; } = "SP-1";
        public static string Manufacturer { get; internal set; } = "StandIn";
        public static string Name { get; internal set; } = "Stand-in phone";
        public static string VersionString { get; internal set; } = "13";
        /// <summary>
        /// A string here, while Xamarin.Essentials gives a DeviceIdiom value.
        /// </summary>
        public static string Idiom { get; internal set; } = "Phone";
    }

    public static class FileSystem
    {
        public static string AppDataDirectory => Directory.CreateDirectory(Path.Combine(PhoneState.DataFolder, "files")).FullName;
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
    }

    public static class Launcher
    {
        /// <summary>
        /// Nothing is opened, unlike Xamarin.Essentials; the address is only recorded.
        /// </summary>
        public static Task OpenAsync(Uri uri)
        {
            lock (PhoneState.Opened)
                PhoneState.Opened.Add(uri.AbsoluteUri);
            return Task.CompletedTask;
        }
    }
}
