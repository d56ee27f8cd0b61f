using System;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using rentaLix.ViewModels;

namespace rentaLix.Views
{
    [Xamarin.Forms.Xaml.XamlFilePath("Views\\AlertDetailPage.xaml")]
    public partial class AlertDetailPage : ContentPage
    {
        public AlertDetailPage()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Reads the binding context each time the page appears, so the image and map follow
        /// whichever view model is bound at that moment.
        /// </summary>
        protected override void OnAppearing()
        {
            var vm = this.BindingContext as AlertDetailViewModel;
            ImageUrl.Source = vm.ImageUrl;

            // The pin, zoom and control settings are applied only when the alert has a location;
            // otherwise the map is left unchanged.
            if (vm?.IsGPS == true)
            {
                Pin pin = new Pin
                {
                    Type = PinType.Place,
                    Position = new Position((double)vm.AlertDetailsModel?.lat, (double)vm.AlertDetailsModel?.lat),
                    Icon = BitmapDescriptorFactory.DefaultMarker(Color.Blue),
                    Label = "My Location",
                };
                map.Pins.Add(pin);
                // Centres on the same coordinates as the pin, showing about half a mile around it,
                // with animation.
                map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position((double)vm.AlertDetailsModel?.lat, (double)vm.AlertDetailsModel?.lat), Distance.FromMiles(0.5)), true);

                // Disable some maps controls
                map.UiSettings.CompassEnabled = false;
                // The remaining map controls and gestures are switched on explicitly.
                map.UiSettings.MyLocationButtonEnabled = true;
                map.UiSettings.ScrollGesturesEnabled = true;
                map.UiSettings.RotateGesturesEnabled = true;
                map.UiSettings.TiltGesturesEnabled = true;
                map.UiSettings.ZoomControlsEnabled = true;
                map.UiSettings.ZoomGesturesEnabled = true;
            }
        }

        void map_MapClicked(System.Object sender, Xamarin.Forms.GoogleMaps.MapClickedEventArgs e)
        {
            var vm = this.BindingContext as AlertDetailViewModel;
            // A tap anywhere on the map runs the view model's map command, with no tap position
            // passed.
            vm.MapCommand.Execute();
        }

    }
}
