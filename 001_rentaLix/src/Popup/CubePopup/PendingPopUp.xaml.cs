/*
 * Defines a XAML-compiled popup page whose event handler animates away every open popup.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Popup.CubePopup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PendingPopUp : PopupPage
    {
        public PendingPopUp()
        {
            InitializeComponent();
        }

        public async void ButtonClose(object sender, System.EventArgs e)
        {
            // PopAllAsync clears the entire popup stack, not only this page, so popups stacked
            // underneath also close.
            await PopupNavigation.Instance.PopAllAsync(true);

        }

    }
}
