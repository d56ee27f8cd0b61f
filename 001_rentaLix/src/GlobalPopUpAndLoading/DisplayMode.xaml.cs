/*
 * Popup page for switching between dark and light display modes. The constructor sets the switch
 * from the app's current theme, and toggling it applies the chosen theme and saves it under the
 * "DisplayMode" preference key. Tapping closes the popup.
 */
using System;

using Rg.Plugins.Popup.Animations;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;

using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;

using Prism;
using Prism.Ioc;

namespace rentaLix.GlobalPopUpAndLoading
{
    public partial class DisplayMode : PopupPage
    {

        public  DisplayMode()
        {
            InitializeComponent();

            // Any theme other than Dark, including Unspecified, leaves the switch off.
            if (Prism.PrismApplicationBase.Current.UserAppTheme == OSAppTheme.Dark)
            {
                Switch.IsToggled = true;
            }
            else
            {
                Switch.IsToggled = false;
            }

        }
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {

            // Closes the popup by popping the top of the popup navigation stack.
            await PopupNavigation.Instance.PopAsync();
        }

        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            if(e.Value == true)
            {
                // Setting UserAppTheme changes the running app's theme at once; the saved string
                // only records the choice.
                Prism.PrismApplicationBase.Current.UserAppTheme = OSAppTheme.Dark;
                Preferences.Set("DisplayMode", "Dark");
            }
            else
            {
                Prism.PrismApplicationBase.Current.UserAppTheme = OSAppTheme.Light;
                Preferences.Set("DisplayMode", "Light");
            }
            
        }
    }


}
