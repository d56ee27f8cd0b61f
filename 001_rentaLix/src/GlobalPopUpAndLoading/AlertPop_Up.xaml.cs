using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms.Xaml;

namespace rentaLix.GlobalPopUpAndLoading
{
    /// <summary>
    /// A message with one OK button; OK closes the popup, then runs the optional action.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertPop_Up : PopupPage
    {
        private Action _Ok;

        public AlertPop_Up(string _Heading, string _Message, Action Ok = null)
        {
            InitializeComponent();
            Heading.Text = _Heading;
            Message.Text = _Message;
            _Ok = Ok;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
            _Ok?.Invoke();
        }
    }
}
