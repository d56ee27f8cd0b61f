// Stand-in for Xamarin.GooglePlayServices.Maps (Android.Gms.Maps.Model.BitmapDescriptor) and the Android part of
// Xamarin.Forms.GoogleMaps (its init and bitmap descriptor factories).
using Xamarin.Forms.GoogleMaps.Android.Factories;

namespace Android.Gms.Maps.Model
{
    // A marker image on the native map, known by the id of the Forms descriptor it was made from.
    public sealed class BitmapDescriptor
    {
        internal BitmapDescriptor(string id) => Id = id;

        internal string Id { get; }
    }
}

namespace Xamarin.Forms.GoogleMaps.Android.Factories
{
    public interface IBitmapDescriptorFactory
    {
        global::Android.Gms.Maps.Model.BitmapDescriptor ToNative(BitmapDescriptor descriptor);
    }

    public sealed class DefaultBitmapDescriptorFactory : IBitmapDescriptorFactory
    {
        public static DefaultBitmapDescriptorFactory Instance { get; } = new DefaultBitmapDescriptorFactory();

        public global::Android.Gms.Maps.Model.BitmapDescriptor ToNative(BitmapDescriptor descriptor) => new global::Android.Gms.Maps.Model.BitmapDescriptor(descriptor.Id);
    }
}

namespace Xamarin
{
    public static class FormsGoogleMaps
    {
        // No native map is made, so the factory that would turn the pins' icons into markers is not kept.
        public static void Init(global::Android.Content.Context context, global::Android.OS.Bundle bundle, IBitmapDescriptorFactory bitmapDescriptorFactory)
        {
        }
    }
}
