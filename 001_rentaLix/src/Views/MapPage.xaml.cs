/*
 * Shows a Google map centred on coordinates taken from the page's view model, with two buttons
 * that switch between street and hybrid map types. OnAppearing places one blue pin, zooms to a
 * half-mile radius, turns on gesture and zoom controls, and resets the map to street view. Both
 * click handlers set the map type and swap the two button colours so that the active mode is shown
 * grey.
 */
using System;
using rentaLix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.GoogleMaps;

namespace rentaLix.Views
{
    public partial class MapPage : ContentPage
    {
        public void BtnHybrid_Clicked(object sender, EventArgs e)
        {
            map.MapType = MapType.Hybrid;
            // The inactive button gets the lighter colour and the active one grey, the same
            // pairing that BtnStreet_Clicked and OnAppearing use.
            BtnStreet.BackgroundColor = Color.FromHex("#aba8dc");
            BtnHybrid.BackgroundColor = Color.Gray;
        }

        void BtnStreet_Clicked(object sender, EventArgs e)
        {
            map.MapType = MapType.Street;
            BtnStreet.BackgroundColor = Color.Gray;
            BtnHybrid.BackgroundColor = Color.FromHex("#aba8dc");
        }
        public MapPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Runs on every appearance, so returning to the page replaces the earlier pin.
        /// </summary>
        protected async override void OnAppearing() 
        {
            base.OnAppearing();

            // If BindingContext is not a MapPageViewModel, viewmodel is null, so the pin and the
            // region fall back to latitude 0, longitude 0.
            var viewmodel = BindingContext as MapPageViewModel;

            Pin markerMy = new Pin() 
            {
                Type = PinType.Place,
                Position = new Position(viewmodel?.Lat ?? 0, viewmodel?.Lang ?? 0),
                Icon = BitmapDescriptorFactory.DefaultMarker(Color.Blue),
                Label = "My Location"
            };
            // Clearing first keeps the map at exactly one pin.
            map.Pins.Clear();
            map.Pins.Add(markerMy);

            map.MoveToRegion(MapSpan.FromCenterAndRadius(
                new Position(viewmodel?.Lat ?? 0, viewmodel?.Lang ?? 0 ), 
                Distance.FromMiles(0.5)) );
            map.UiSettings.CompassEnabled = false;
            map.UiSettings.MyLocationButtonEnabled = true;
            map.UiSettings.ScrollGesturesEnabled = true;
            map.UiSettings.RotateGesturesEnabled = true;
            map.UiSettings.TiltGesturesEnabled = true;
            map.UiSettings.ZoomControlsEnabled = true;
            map.UiSettings.ZoomGesturesEnabled = true;
       
            // Returns to street type on each appearance, even if hybrid was chosen before leaving,
            // and sets the button colours to match.
            map.MapType = MapType.Street;
            BtnStreet.BackgroundColor = Color.Gray;
            BtnHybrid.BackgroundColor = Color.FromHex("#aba8dc");
        }
    }
}
