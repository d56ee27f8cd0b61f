/*
 * Implements ILocationPopUp for Android. It rescales encoded image bytes and re-encodes them as
 * JPEG, asks MainActivity to show the location settings request, and opens this app's system
 * settings page.
 */
using Android.Content;
using Android.OS;
using Android.App;
using Android.Net;
using Android.Widget;
using System;
using System.Threading.Tasks;
using rentaLix.DependencyServices;
using rentaLix.Helpers;
using Xamarin.Essentials;
using rentaLix.AppResource;
using rentaLix.GlobalPopUpAndLoading;
using Rg.Plugins.Popup.Services;

namespace rentaLix.Droid
{
    public class OnLocationService : ILocationPopUp
    {
        /// <summary>
        /// Width and height are truncated to int, so 120.9 becomes 120. The scaled copy is made
        /// without filtering and is always re-encoded as JPEG at quality 100, whatever the input
        /// format.
        /// </summary>
        public byte[] ImageResizer(byte[] imageData, float width, float height)
        {
            using Android.Graphics.Bitmap originalImage = Android.Graphics.BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
            using Android.Graphics.Bitmap resizedImage = Android.Graphics.Bitmap.CreateScaledBitmap(originalImage, (int)width, (int)height, false);
            using (var stream = new System.IO.MemoryStream())
            {
                resizedImage.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 100, stream);
                return stream.ToArray();
            }
        }

        public Task LocationPopup()
        {
            MainActivity.Instance.DisplayLocationSettingsRequest();
            // The returned task completes after one second, whatever the user chooses in the
            // dialog.
            return Task.Delay(1000);
        }

        public void OpenAppSettings()
        {
            Intent settingsIntent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
            // NewTask is needed because the activity is started from the application context, not
            // from an activity.
            settingsIntent.AddFlags(ActivityFlags.NewTask);
            var uri = Android.Net.Uri.FromParts("package", AppInfo.PackageName, null);
            settingsIntent.SetData(uri);
            Application.Context.StartActivity(settingsIntent);
        }
    }
}
