/*
 * Shows one alert's details: each item of SlaveList is shown as a bold label, and each time the
 * page appears the image comes from the view model. When the view model's IsGPS flag is set, a
 * single pin goes on the model's coordinates and the map centres on it. Taps on the map go to the
 * view model's MapCommand. Label styles are looked up in the page's resources first, then in the
 * application's.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using rentaLix.ViewModels;

namespace rentaLix.Views
{
    public partial class AlertDetailPage : ContentPage
    {
        public AlertDetailPage()
        {
            InitializeComponent();
            // This runs after InitializeComponent, because SlaveList is created by the XAML.
            BindableLayout.SetItemTemplate(SlaveList, CreateDetailLabelTemplate());
        }


        protected override void OnAppearing()
        {
            var vm = this.BindingContext as AlertDetailViewModel;
            ImageUrl.Source = vm.ImageUrl;

            if (vm?.IsGPS == true)
            {
                Pin pin = new Pin
                {
                    Type = PinType.Place,
                    Position = new Position((double)vm.AlertDetailsModel?.lat, (double)vm.AlertDetailsModel?.lang),
                    Icon = BitmapDescriptorFactory.DefaultMarker(Color.Blue),
                    Label = "My Location",
                };
                // OnAppearing runs every time the page is shown, so the old pins are cleared
                // first; otherwise coming back to the page would add a duplicate pin.
                map.Pins.Clear();
                map.Pins.Add(pin);
                // The view is centred on the pin's own coordinates with a half-mile radius, and
                // the move is animated.
                map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position((double)vm.AlertDetailsModel?.lat, (double)vm.AlertDetailsModel?.lang), Distance.FromMiles(0.5)), true);

                // Disable some maps controls
                map.UiSettings.CompassEnabled = false;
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
            vm.MapCommand.Execute();
        }

        DataTemplate CreateDetailLabelTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label();
                label.Style = FindStyle("MeadiumLabel");
                // The "." path binds each label to the list item itself, so each item becomes its
                // own text.
                label.SetBinding(Label.TextProperty, ".");
                label.HorizontalTextAlignment = TextAlignment.Start;
                label.FontAttributes = FontAttributes.Bold;
                label.VerticalTextAlignment = TextAlignment.Start;
                return label;
            });
        }

        Style FindStyle(string key)
        {
            // A page-level style with the same key wins over the application one. If neither has
            // the key, or the value is not a Style, null is returned and the label keeps its
            // default look.
            if (Resources != null && Resources.TryGetValue(key, out var local))
                return local as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var shared))
                return shared as Style;
            return null;
        }

    }
}
