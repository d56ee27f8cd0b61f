/*
 * Code-behind for a Xamarin.Forms page built from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAccount : ContentPage
    {
        public MyAccount()
        {
            // Builds the XAML-declared controls.
            InitializeComponent();
        }
    }
}
