/*
 * Xamarin.Forms page whose layout is declared in XAML, which is compiled at build time.
 */
using rentaLix.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageSupportPage : ContentPage
    {
        public MessageSupportPage()
        {
            // Builds the XAML-declared controls; code using them must run after this call.
            InitializeComponent();
         
        }
    }
}
