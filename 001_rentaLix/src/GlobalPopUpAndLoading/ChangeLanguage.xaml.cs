/*
 * Shows a popup with two radio buttons for English and Welsh, preselected from the stored
 * "Country" preference. Checking one button unchecks the other and records its ClassId as the
 * choice. The confirm button passes that choice to the language helper, closes the popup and then
 * runs the callback the caller supplied.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using System;
using rentaLix.Helpers;
using rentaLix.Model;
using rentaLix.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.GlobalPopUpAndLoading
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeLanguage : PopupPage
    {
        /// <summary>
        /// Caller's callback, run after the popup closes on confirm.
        /// </summary>
        Action _action;
        public ChangeLanguage(Action action)
        {
            InitializeComponent();
            _action = action;
            // With no stored value the default "English" applies, so EC starts checked.
            if(Preferences.Get("Country", "English") == "English")
            {
                EC.IsChecked = true;
            }
            else
            {
                WC.IsChecked = true;
            }
            // The preselection above runs the CheckedChanged handler; the user has picked nothing yet.
            Language = string.Empty;
        }
        string Language = string.Empty;
       
      
        private void RadioButton_Clicked(object sender, EventArgs e)
        {
            // Unchecking the other button raises this handler too; only the checked one counts.
            if (!(sender as RadioButton).IsChecked) return;
            // The ClassId becomes the choice, and Button_Clicked only acts on "English" or
            // "Welsh".
            Language = (sender as RadioButton).ClassId;
            if (Language == "English")
            {
                WC.IsChecked = false;
            }
            else
            {
                EC.IsChecked = false;
            }
            
        }
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // If nothing was picked since opening, Language is still empty, so neither branch runs
            // and the popup just closes and runs the callback.
            if (Language == "English")
            {
                CommanHelper.LanguageChangeHelper(new LanguageModel()
                {
                    Country = Language,
                    CountryCode = string.Empty
                });
            }
            // Welsh is sent with code "cy", while English gets an empty code.
            if (Language == "Welsh")
            {
                CommanHelper.LanguageChangeHelper(new LanguageModel()
                {
                    Country = Language,
                    CountryCode = "cy"
                });
            }
            // The popup is popped before the callback runs.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            _action();
        }
    }
}
