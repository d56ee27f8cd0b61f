/*
 * A popup that asks for a number of hours and passes it to the callback given at construction.
 * Save checks that the entry parses as an integer from 1 to 24, or shows an alert popup and stops.
 * Cancel closes the top popup, and a tap outside the popup does not close it.
 */
using System;
using rentaLix.AppResource;
using rentaLix.GlobalPopUpAndLoading;
namespace rentaLix.Popup
{
    public partial class SleepLoraPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        private Action<string> _action;
        public SleepLoraPopup(Action<string> action)
        {
            InitializeComponent();
            _action = action;
        }
        private async void ButtonSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                Int32 hours;
                // For example, "25" parses but fails the range check, while "abc" or an empty
                // entry fails to parse and gets the numbers-only alert.
                if (Int32.TryParse(SwitchOffNumber.Text, out hours))
                {
                    if (hours > 24 || hours < 1)
                    {
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, AppResources.hoursbetween, null), true);
                        return;
                    }
                }
                else
                {

                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, AppResources.NumbersareAllowed, null), true);
                    return;
                }

                // The raw entry text, not hours, is passed on, so a value like " 05" or "+5"
                // that TryParse accepts reaches the caller unchanged. This popup is not closed
                // here.
                _action.Invoke(SwitchOffNumber.Text);

            }
            catch (Exception ex)
            {
                // Errors from showing the alerts or from the callback are written to the console
                // and not rethrown.
                Console.WriteLine(ex.Message);
            }
        }
        private async void Button_Clicked(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }
        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the area around it is tapped.
            return false;
        }
    }
}
