/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Sharpnado.MaterialFrame;

namespace rentaLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage : ContentPage
    {
        public HelpPage()
        {
            // Builds the XAML-declared controls, which exist only after this call.
            InitializeComponent();
        }
    }
}
