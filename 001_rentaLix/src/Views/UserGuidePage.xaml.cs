/*
 * Shows a fixed help video web page in a WebView, with a progress bar that appears while the
 * WebView navigates and is hidden once navigation finishes.
 */
using Prism.Mvvm;
using Rg.Plugins.Popup.Services;
using System;
using rentaLix.ServiceConfiguration;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserGuidePage : ContentPage
    {
        public UserGuidePage()
        {
            InitializeComponent();
            Webview.Source = "https://uat.guide-portal.example/App/Home/HowToVideo";
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Animates the bar to 90% over 900 ms; only OnNavigated hides it.
            await progress.ProgressTo(0.9, 900, Easing.SpringIn);
        }
        protected void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            progress.IsVisible = true;

        }
        protected void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            progress.IsVisible = false;
        }
    }
}
