// Stand-in for Xamarin.Essentials (the device APIs): the stand-in phone's side (stubs/Device), never seen by the app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Device")]

namespace Xamarin.Essentials
{
    internal static class PhoneState
    {
        static string dataFolder;

        // The phone's storage: Preferences keep preferences.json here, SecureStorage securestorage.json, FileSystem.AppDataDirectory is its "files".
        internal static string DataFolder
        {
            get
            {
                if (dataFolder == null)
                    dataFolder = Environment.GetEnvironmentVariable("RENTALIX_PHONE_DATA")
                        ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".rentalix-phone");
                Directory.CreateDirectory(dataFolder);
                return dataFolder;
            }
            set => dataFolder = value;
        }

        // The network changed (went away, came back or switched): Connectivity reports it on the UI thread.
        internal static void SetOnline(bool online)
        {
            var access = online ? NetworkAccess.Internet : NetworkAccess.None;
            Connectivity.NetworkAccess = access;
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Connectivity.RaiseChanged(access));
        }

        // The photo the user takes or picks at the next MediaPicker call (null: the user cancels).
        internal static string NextPhoto;

        // Addresses handed to Launcher.OpenAsync, and share requests ("text: subject | text", "file: title | path").
        internal static List<string> Opened = new List<string>();
        internal static List<string> Shared = new List<string>();
    }
}
