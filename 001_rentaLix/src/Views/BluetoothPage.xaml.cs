/*
 * Builds the page from its XAML and, each time it appears, passes a location-when-in-use
 * permission to a shared check-and-request helper.
 */
using System;
using Xamarin.Forms;

namespace rentaLix.Views
{
    public partial class BluetoothPage : ContentPage
    {
        public BluetoothPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance; in an async void override, exceptions go to the UI
            // context, not to a caller.
            await Helpers.CommanHelper.CheckAndRequestPermissionAsync(new Xamarin.Essentials.Permissions.LocationWhenInUse());
        }
    }
}
