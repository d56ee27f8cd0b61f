using Xamarin.Forms;

namespace rentaLix.Views
{
    public partial class MyAccount : ContentPage
    {
        public MyAccount()
        {
            // Builds the controls declared in MyAccount.xaml; must run first.
            InitializeComponent();
        }
    }
}
