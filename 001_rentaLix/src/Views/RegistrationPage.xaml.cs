using rentaLix.ViewModels;
using Xamarin.Forms;

namespace rentaLix.Views
{
    public partial class RegistrationPage : ContentPage
    {
        public RegistrationPage()
        {
            InitializeComponent();
        }

        // The view model only ever sets IsDOB (on Save with no date); the date field clears it
        // once a date is entered, as CompleteRegistration's birth-date field does.
        void DOB_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (BindingContext is RegistrationPageViewModel viewModel)
                viewModel.IsDOB = string.IsNullOrWhiteSpace(e.NewTextValue);
        }
    }
}
