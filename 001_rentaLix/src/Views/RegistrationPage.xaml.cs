using Xamarin.Forms;

namespace rentaLix.Views
{
    public partial class RegistrationPage : ContentPage
    {
        public RegistrationPage()
        {
            InitializeComponent();
        }
    }
}
