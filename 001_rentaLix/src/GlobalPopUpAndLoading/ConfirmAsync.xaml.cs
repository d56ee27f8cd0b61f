/*
 * Shows a popup that lists string options under a heading and passes a chosen option to a callback
 * from the caller. For the heading "Initial Cube Configuration", tapping an item only stores it,
 * and the confirm handler later closes the popup and passes the stored value on. For any other
 * heading, each tapped item is passed on at once and the popup stays open.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.GlobalPopUpAndLoading
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmAsync : PopupPage
    {
        Action<string> _Selected;
        public string Heading { get; set; }
        public string Selectedvalue { get; set; }

        public ConfirmAsync(string Heading, List<string> OptionList, Action<string> Selected)
        {
            InitializeComponent();
            _Selected = Selected;
            this.Heading = Heading;
            // Exactly one of the two buttons is shown, chosen by an exact match on the heading
            // text.
            btntextCan.IsVisible = Heading == "Initial Cube Configuration" ? false : true;
            btntext.IsVisible = !btntextCan.IsVisible;
            ItemView.BindingContext = new Model() { Items = OptionList, Heading = Heading };
        }

        /// <summary>
        /// What the option list binds: the options and the heading.
        /// </summary>
        class Model
        {
            public List<string> Items { get; set; }
            public string Heading { get; set; }
        }
        async void Button_Clicked_1(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        async void btntext_Clicked(object sender, EventArgs e)
        {
            // Pressing confirm before any item is tapped does nothing and leaves the popup open.
            if (Selectedvalue != null)
            {
                // The popup is closed before the callback runs.
                await PopupNavigation.Instance.PopAsync();
                _Selected.Invoke(Selectedvalue);
            }
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (Heading == "Initial Cube Configuration")
                Selectedvalue = e.SelectedItem as string;
            else
                _Selected.Invoke(e.SelectedItem as string);
        }
    }
}
