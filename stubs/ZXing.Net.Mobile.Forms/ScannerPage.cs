// Stand-in for ZXing.Net.Mobile.Forms (the camera's QR code scanner page), written from
// CubesListPageViewmodel's calls: the page scans while shown, and a code put in front of the camera
// (Deliver, from the stand-in phone) raises OnScanResult while IsScanning.
using System.Runtime.CompilerServices;
using Xamarin.Forms;

[assembly: InternalsVisibleTo("Device")]

namespace ZXing
{
    public class Result
    {
        readonly string text;
        public Result(string text) => this.text = text;
        public override string ToString() => text;
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerPage : ContentPage
    {
        public ZXingScannerPage() =>
            Content = new Label { Text = "Point the camera at a QR code", HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };

        public bool IsScanning { get; set; }

        public event ScanResultDelegate OnScanResult;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }

        internal void Deliver(string text)
        {
            if (IsScanning)
                OnScanResult?.Invoke(new Result(text));
        }
    }
}
