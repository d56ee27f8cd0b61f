/*
 * Confirmation popup showing a given heading and message; one button runs the caller's action, the
 * other dismisses the popup.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.GlobalPopUpAndLoading
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewConfirmPopup : PopupPage
    {
        private Action _Yes;

        public NewConfirmPopup(string _Heading, string _Message, Action Yes)
        {
            InitializeComponent();
            Heading.Text = _Heading;
            Message.Text = _Message;
            _Yes = Yes;
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // Does not close the popup itself, and Yes must be non-null because it is invoked
            // without a check.
            _Yes.Invoke();
        }

        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            // Pops the topmost popup, with animation.
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
