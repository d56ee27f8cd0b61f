// Stand-in for Mono.Android's Android.Net.Uri, Android.Util.Log, Android.Provider.Settings, Android.Graphics
// (Color, Bitmap, BitmapFactory) and Android.Widget.EditText.
using System;
using System.IO;

namespace Android.Net
{
    public class Uri
    {
        readonly string text;

        Uri(string text) => this.text = text;

        public static Uri Parse(string uriString) => new Uri(uriString);

        /// <summary>
        /// Joins the parts as given, unlike Android, which encodes the scheme-specific part and the
        /// fragment.
        /// </summary>
        public static Uri FromParts(string scheme, string ssp, string fragment) => new Uri(scheme + ":" + ssp + (fragment == null ? "" : "#" + fragment));

        public override string ToString() => text;
    }
}

namespace Android.Util
{
    // The phone's log (logcat) goes to standard error, apart from the screen.
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            Console.Error.WriteLine($"D/{tag}: {msg}");
            // Always returns 0, unlike Android, where Log.d returns the number of bytes written.
            return 0;
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public static readonly Color Transparent = new Color(0);

        readonly int argb;

        public Color(int argb) => this.argb = argb;

        public int ToArgb() => argb;
    }

    // The stand-in phone has no image codec; nothing in the app resizes images.
    public class Bitmap : IDisposable
    {
        public enum CompressFormat
        {
            Jpeg
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => throw new NotSupportedException("no image codec on the stand-in phone");

        public bool Compress(CompressFormat format, int quality, Stream stream) => throw new NotSupportedException("no image codec on the stand-in phone");

        public void Dispose() { }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => throw new NotSupportedException("no image codec on the stand-in phone");
    }
}

namespace Android.Widget
{
    public class EditText
    {
        public Android.Graphics.Color BackgroundColor { get; private set; }

        public void SetBackgroundColor(Android.Graphics.Color color) => BackgroundColor = color;
    }
}
