/*
 * Shows a popup for switching a cube off, either after a number of hours typed into an entry or by
 * a manual switch checkbox. The constructor fills and locks the inputs from existing values, and
 * from them decides whether the main button reads Save or Cancel. The input handlers keep the two
 * choices exclusive: typing hours dims the checkbox area, and checking the box dims the entry. The
 * main button's label then picks which callback runs.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Popup.CubePopup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeactivateCube : Rg.Plugins.Popup.Pages.PopupPage
    {
        private Action<bool, string> _action;
        private Action _Cancel;

        public DeactivateCube(Action<bool, string> action, string SwitchOffTime, bool? _ManualSwitch, Action Cancel,string _StartTime,string _RemainingTime)
        {
            InitializeComponent();
            _action = action;
            _Cancel = Cancel;
            // Save appears only when neither a switch-off time nor a manual switch value is given;
            // for example, SwitchOffTime "3" gives Cancel.
            ButtonSave.Text = string.IsNullOrEmpty(SwitchOffTime) && !_ManualSwitch.HasValue ?  "Save" : "Cancel"; 

            if (!string.IsNullOrEmpty(SwitchOffTime))
            {
                // A stored "0" is shown as an empty entry, yet the entry stays read-only because
                // the check above tests the raw value.
                SwitchOffNumber.Text = SwitchOffTime == "0" ? "" : SwitchOffTime;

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
        /// <summary>
        /// Closes the popup without calling either callback.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        private void Button_Clicked_1(object sender, EventArgs e)
        {
            // The label set in the constructor chooses the path: Save passes the checkbox state
            // and the trimmed hours text, and any other label runs the cancel callback.
            if (ButtonSave.Text == "Save")   _action(ManualSwitch.IsChecked, SwitchOffNumber.Text?.Trim());
            else _Cancel();
        }

        private void SwitchOffNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Whitespace-only input is cleared, so the entry never holds only blanks.
                if (string.IsNullOrWhiteSpace(e.NewTextValue))
                {
                    SwitchOffNumber.Text = string.Empty;
                }
                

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

        private void ManualSwitch_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (e.Value)
                    {
                        // Checking the box locks the hours entry and its frame, mirroring the text
                        // handler.
                        SwitchOffNumber.IsEnabled = frame.IsEnabled = false;
                        frame.Opacity = 0.5;

                    }
                    else
                    {
                        SwitchOffNumber.IsEnabled = frame.IsEnabled = true;
                        frame.Opacity = 1;

                    }

                }
                catch (Exception)
                {
                }
            });
        }
    }
}
