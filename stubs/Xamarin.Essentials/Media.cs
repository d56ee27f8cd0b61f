// Stand-in for Xamarin.Essentials' MediaPicker (the photo the phone is given, PhoneState.NextPhoto)
// and Share (requests recorded in PhoneState.Shared).
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FileResult
    {
        public FileResult(string fullPath) => FullPath = fullPath;
        public string FullPath { get; }
        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public static class MediaPicker
    {
        /// <summary>
        /// No MediaPickerOptions parameter and no camera or gallery screen, unlike
        /// Xamarin.Essentials, which takes optional options and shows the system UI.
        /// </summary>
        public static Task<FileResult> CapturePhotoAsync() => Task.FromResult(TakeNextPhoto());
        public static Task<FileResult> PickPhotoAsync() => Task.FromResult(TakeNextPhoto());

        // Each photo is used once; with none given the user cancels (null).
        static FileResult TakeNextPhoto()
        {
            var path = PhoneState.NextPhoto;
            PhoneState.NextPhoto = null;
            return path == null ? null : new FileResult(path);
        }
    }

    public class ShareTextRequest
    {
        public string Subject { get; set; }
        public string Text { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath) => FullPath = fullPath;
        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request) => Record($"text: {request.Subject} | {request.Text}");
        public static Task RequestAsync(ShareFileRequest request) => Record($"file: {request.Title} | {request.File.FullPath}");

        static Task Record(string entry)
        {
            lock (PhoneState.Shared)
                PhoneState.Shared.Add(entry);
            return Task.CompletedTask;
        }
    }
}
