// Stands in for Xamarin.Forms.PinchZoomImage (written from ImagePage.xaml): a ContentView around the
// image that the user could pinch to zoom. The phone has no pinch gesture, so it only holds Content.
namespace Xamarin.Forms.PinchZoomImage
{
    public class PinchZoom : ContentView
    {
    }
}
