/*
 * Code-behind for a page that starts its view model's login whenever the page is shown, without
 * waiting for user input.
 */
using rentaLix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OneTimeLoginPage : ContentPage
    {
        public OneTimeLoginPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every appearance; BindingContext must already be a OneTimeLoginViewModel,
        /// otherwise the login call fails.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as OneTimeLoginViewModel).ExecuteLoginCommand();
        }
    }
}
