/*
 * Static helpers for device-level chores: switching the UI culture and saving the choice in
 * Preferences, downloading image bytes over HTTP, writing bytes to a file in the app data
 * directory, and capturing or picking a photo. CameraService asks for permissions through
 * CheckAndRequestPermissionAsync, gets a photo from MediaPicker and copies it to a byte array with
 * ReadFully. LanguageChangeHelper sets the culture that TranslateExtension later reads when XAML
 * text is resolved.
 */
using Plugin.Multilingual;
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace rentaLix.Helpers
{
    public static class CommanHelper
    {

        public static void LanguageChangeHelper(Model.LanguageModel language)
        {
            // A null CountryCode falls back to an empty name, which CultureInfo treats as the
            // invariant culture.
            var ci = new CultureInfo(language.CountryCode ?? "");
            // The generated resource class and the Multilingual plugin get the same culture, so
            // code-side lookups and XAML lookups through TranslateExtension agree.
            AppResource.AppResources.Culture = ci;
            CrossMultilingual.Current.CurrentCultureInfo = ci;
            // nameof makes the keys the literal strings "CountryCode" and "Country".
            Preferences.Set($"{nameof(language.CountryCode)}", language.CountryCode);
            Preferences.Set($"{nameof(language.Country)}", language.Country);
        }

        public static Task<byte[]> DownloadImage(Uri uri)
        {
            var httpClient = new System.Net.Http.HttpClient();
            // The task yields the whole response body as bytes and faults if the request fails.
            return httpClient.GetByteArrayAsync(uri);
        }

        public static string SaveTempPicture(string name, byte[] bytes)
        {
            var filePath = FileSystem.AppDataDirectory + "/" + name;
            // An existing file is deleted first because FileMode.OpenOrCreate does not truncate,
            // so writing fewer bytes over a longer old file would leave the old file's tail
            // behind.
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }
            try
            {
                // Open the fs.  
                using (FileStream fs = new FileStream(filePath, FileMode.OpenOrCreate))
                {
                    int length = bytes.Length;
                    fs.Write(bytes, 0, length);
                }
            }
            catch (Exception ex)
            {

            }
            return filePath;
        }
        public static async Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission)
        where T : Xamarin.Essentials.Permissions.BasePermission
        {
            var status = await permission.CheckStatusAsync();

            // The permission prompt appears only when the current status is not already Granted,
            // and the caller gets whichever status results.
            if (status != PermissionStatus.Granted)
                status = await permission.RequestAsync();

            return status;
        }

        /// <summary>
        /// A null result covers every non-success: a denied permission, a cancelled capture or
        /// pick, or any exception.
        /// </summary>
        public static async Task<Tuple<byte[], ImageSource>> CameraService(bool FromGallery = false)
        {
            try
            {
                // Storage write and camera permissions must both be granted before either the
                // camera branch or the gallery branch runs, and the gallery branch also needs
                // storage read.
                var status = await CheckAndRequestPermissionAsync(new Xamarin.Essentials.Permissions.StorageWrite());

                if (status == PermissionStatus.Granted)
                {
                    var status1 = await CheckAndRequestPermissionAsync(new Xamarin.Essentials.Permissions.Camera());

                    if (status1 == PermissionStatus.Granted)
                    {
                        FileResult photo;
                        if (FromGallery == false)
                        {
                            photo = await MediaPicker.CapturePhotoAsync();
                            if (photo != null)
                            {
                                ImageSource imgSource = null;
                                using var stream = await photo.OpenReadAsync();
                                var bytes = ReadFully(stream);
                                // The bytes are copied out before the using block disposes the
                                // photo stream, and the factory wraps them in a new MemoryStream
                                // on every call, so the image can be loaded more than once.
                                imgSource = ImageSource.FromStream(() => new MemoryStream(bytes));

                                return new Tuple<byte[], ImageSource>(bytes, imgSource);
                            }
                            else
                                return null;
                        }
                        else
                        {
                            PermissionStatus status2 = await CheckAndRequestPermissionAsync(new Xamarin.Essentials.Permissions.StorageRead());
                            if (status2 == PermissionStatus.Granted)
                            {
                                photo = await Xamarin.Essentials.MediaPicker.PickPhotoAsync();
                                if (photo != null)
                                {
                                    ImageSource imgSource = null;
                                    using var stream = await photo.OpenReadAsync();
                                    var bytes = ReadFully(stream);

                                    imgSource = ImageSource.FromStream(() => new MemoryStream(bytes));

                                    return new Tuple<byte[], ImageSource>(bytes, imgSource);
                                }
                                else
                                    return null;
                            }
                            return null;
                        }
                    }
                    return null;
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        public static byte[] ReadFully(Stream stream)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Copies from the stream's current position to its end.
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
