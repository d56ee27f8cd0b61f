/*
 * Shows a confirmation popup that runs the action given to its constructor when one button is
 * clicked, and closes the topmost popup through the popup navigation stack when the other is
 * clicked.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Popup.CubePopup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CubeConfirmPopup : PopupPage
    {
        private Action _Yes;
        public CubeConfirmPopup(Action Yes)
        {
            InitializeComponent();
            _Yes = Yes;
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // This handler does not pop the popup, so the popup stays open unless the supplied
            // action closes it.
            _Yes();
        }

        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
