/*
 * Converts map bitmap descriptors to native ones through the default factory, and keeps the
 * results in a thread-safe dictionary keyed by descriptor Id so repeated icons reuse one native
 * descriptor.
 */
using Android.Gms.Maps.Model;
using System.Collections.Concurrent;
using Xamarin.Forms.GoogleMaps.Android.Factories;
using FormsMaps = Xamarin.Forms.GoogleMaps;

namespace rentaLix.Droid
{
    public sealed class CachingNativeBitmapDescriptorFactory : IBitmapDescriptorFactory
    {
        private readonly ConcurrentDictionary<string, BitmapDescriptor> _cache = new ConcurrentDictionary<string, BitmapDescriptor>();

        public BitmapDescriptor ToNative(FormsMaps.BitmapDescriptor descriptor)
        {
            var defaultFactory = DefaultBitmapDescriptorFactory.Instance;
            // Descriptors with a null or empty Id are converted again on every call and are never
            // cached.
            if (!string.IsNullOrEmpty(descriptor.Id))
                return _cache.GetOrAdd(descriptor.Id, _ => defaultFactory.ToNative(descriptor));
            else
                return defaultFactory.ToNative(descriptor);
        }
    }
}
