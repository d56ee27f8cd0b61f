/*
 * Shows the given items in a list with a time string, and closes itself when its button is tapped.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using rentaLix.Model;
using Rg.Plugins.Popup.Services;

namespace rentaLix.Popup.CubePopup
{
    public partial class CurrentConfiguration : PopupPage
    {
        public CurrentConfiguration(List<Items> items, string time)
        {
            // Creates the XAML-named controls, so this must run before ItemList and Time are used.
            InitializeComponent();
            ItemList.ItemsSource = items;
            Time.Text = time;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Animates the removal of the top popup from the popup stack.
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
