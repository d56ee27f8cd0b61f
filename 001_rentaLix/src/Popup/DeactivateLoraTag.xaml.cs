/*
 * Shows a popup that takes either a manual-switch choice or a number of hours before switch-off,
 * or shows existing values locked when they are passed in. The constructor picks the mode, and the
 * Save/Cancel button handler later reads the button text to route to one of the two callbacks. The
 * text-changed and checkbox handlers dim the other input while one is in use.
 */
#region Using
using System;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#endregion


namespace rentaLix.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeactivateLoraTag : PopupPage
    {
        #region Declaration

        private readonly Action<bool, string> _action;
        private readonly Action _Cancel;
        #endregion

        #region constructor
        public DeactivateLoraTag(Action<bool, string> action, string SwitchOffTime, bool? _ManualSwitch, Action Cancel, string _StartTime, string _RemainingTime)
        {
            InitializeComponent();
            _action = action;
            _Cancel = Cancel;
            // Save mode needs both an empty switch-off time and a null manual flag; for example,
            // SwitchOffTime "5" with a null flag gives "Cancel".
            ButtonSave.Text = string.IsNullOrEmpty(SwitchOffTime) && !_ManualSwitch.HasValue ? "Save" : "Cancel";
            if (!string.IsNullOrEmpty(SwitchOffTime))
            {
                // A stored "0" is shown as an empty field rather than as zero hours.
                SwitchOffNumber.Text = (SwitchOffTime == "0") ? "" : SwitchOffTime;
                SwitchOffNumber.IsReadOnly = true;
            }

            if (_ManualSwitch.HasValue)
            {
                ManualSwitch.IsChecked = Convert.ToBoolean(_ManualSwitch);
                ManualSwitch.IsEnabled = false;
            }

            if (!string.IsNullOrEmpty(_StartTime))
            {
                StartTime.Text = _StartTime;
                StartTime.IsVisible = true;
            }

            if (!string.IsNullOrEmpty(_RemainingTime))
            {
                RemainingTime.Text = _RemainingTime;
                RemainingTime.IsVisible = true;
            }

        }




        #endregion

        #region Method

        /// <summary>
        /// Closes the popup without invoking either callback.
        /// </summary>
        async void Button_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }


        void Button_Clicked_1(object sender, EventArgs e)
        {
            // The mode is read back from the label set in the constructor, so the two "Save"
            // strings must stay identical.
            if (ButtonSave.Text == "Save")
            {
                // A null field text reaches the action as null, and surrounding spaces are
                // trimmed.
                _action.Invoke(ManualSwitch.IsChecked, SwitchOffNumber.Text?.Trim());
            }
            else
            {
                _Cancel.Invoke();
            }
        }

        void SwitchOffNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (string.IsNullOrWhiteSpace(e.NewTextValue))
                {
                    SwitchOffNumber.Text = string.Empty;
                }

                // Any non-blank entry disables and dims Stk and shows the hours label; clearing
                // the field restores Stk.
                if (!string.IsNullOrEmpty(e.NewTextValue.Trim()))
                {
                    Stk.IsEnabled = false;             
                    LabelHours.IsVisible = true;
                    Stk.Opacity = 0.5;
                }
                else
                {                   
                    LabelHours.IsVisible = false;
                    Stk.IsEnabled = true;                  
                    Stk.Opacity = 1;
                }
            });
        }

        /// <summary>
        /// Returning false keeps the popup open when the area outside it is tapped.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        void ManualSwitch_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Checking the box locks the hours field and its frame; unchecking unlocks
                    // them.
                    if (e.Value)
                    {
                        SwitchOffNumber.IsEnabled = frame.IsEnabled = false;
                        frame.Opacity = 0.5;
                    }
                    else
                    {
                        SwitchOffNumber.IsEnabled = frame.IsEnabled = true;
                        frame.Opacity = 1;
                    }
                }
                catch (Exception ex)
                {

                }
            });
        }


        #endregion
    }

}
