// Stands in for Xamarin.Forms.GoogleMaps (written from MapPage and AlertDetailPage): a map view that
// holds its pins, map type, settings and the region last moved to. No tiles are drawn; the phone
// lists the pins and region, and raises MapClicked when the user taps the map.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Device")]

namespace Xamarin.Forms.GoogleMaps
{
    public enum MapType { Street, Satellite, Hybrid }

    public enum PinType { Generic, Place }

    public class Map : View
    {
        public IList<Pin> Pins { get; } = new List<Pin>();
        public bool MyLocationEnabled { get; set; }
        public MapType MapType { get; set; }
        public UiSettings UiSettings { get; } = new UiSettings();
        public MapSpan VisibleRegion { get; private set; }

        public event EventHandler<MapClickedEventArgs> MapClicked;

        public void MoveToRegion(MapSpan region, bool animate = true) => VisibleRegion = region;

        internal void SendMapClicked(Position point) => MapClicked?.Invoke(this, new MapClickedEventArgs(point));
    }

    public class UiSettings
    {
        public bool CompassEnabled { get; set; }
        public bool MyLocationButtonEnabled { get; set; }
        public bool ScrollGesturesEnabled { get; set; }
        public bool RotateGesturesEnabled { get; set; }
        public bool TiltGesturesEnabled { get; set; }
        public bool ZoomControlsEnabled { get; set; }
        public bool ZoomGesturesEnabled { get; set; }
    }

    public class MapClickedEventArgs : EventArgs
    {
        public MapClickedEventArgs(Position point) => Point = point;
        public Position Point { get; }
    }

    public class Pin
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public BitmapDescriptor Icon { get; set; }
        public string Label { get; set; }
    }
}
