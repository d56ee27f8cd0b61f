/*
 * Collects a tag name, shows lblTag when it is blank, and passes the untrimmed text to the
 * caller's callback; closing pops all open popups.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Popup.CubePopup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddTagNamePopUp : PopupPage
    {
        private Action<string> _Save;
        public AddTagNamePopUp(Action<string> Save)
        {
            InitializeComponent();
            _Save = Save;
        }

        public void ButtonSave(object sender, EventArgs e)
        {
            // Whitespace-only input such as "   " trims to empty and is rejected.
            if (string.IsNullOrEmpty(TagName.Text?.Trim()))
            {
                lblTag.IsVisible = true;
                return;
            }
            lblTag.IsVisible = false;

            // Saving does not close the popup itself.
            _Save.Invoke(TagName.Text);

        }

        public async void ButtonClose(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAllAsync();
        }
    }
}
