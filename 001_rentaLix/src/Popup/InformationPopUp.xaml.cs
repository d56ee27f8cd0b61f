/*
 * Shows a web address in a popup page, running an activity indicator while each page loads and
 * closing the popup when tapped.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InformationPopUp : PopupPage
    {
        public InformationPopUp(string url)
        {
            // This has to run before WView is used, because it creates the named controls.
            InitializeComponent();

            // The string converts implicitly to a URL web view source, which starts the first
            // navigation.
            this.WView.Source = url;

        }

        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // This stops the spinner after every finished navigation, including link clicks inside
            // the page.
            Running.IsRunning = false;
        }

        private System.Action _Loaded;


        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // This removes the topmost popup, with animation.
            await PopupNavigation.Instance.PopAsync(true);
        }

        private void WView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // This restarts the spinner for every navigation.
            Running.IsRunning = true;
        }
    }
}
