/*
 * Xamarin.Forms page whose constructor just builds its XAML-declared layout.
 */
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]


    public partial class ForgotPasswordPage : ContentPage
    {
        public ForgotPasswordPage()
        {
            // Creates the controls declared in the page's XAML; without it the page shows nothing.
            InitializeComponent();

        }
    }
}
