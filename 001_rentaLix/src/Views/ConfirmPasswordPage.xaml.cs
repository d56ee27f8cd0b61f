/*
 * Xamarin.Forms page whose constructor only loads its XAML-defined layout.
 */
using Xamarin.Forms;

namespace rentaLix.Views
{
    public partial class ConfirmPasswordPage : ContentPage
    {
        public ConfirmPasswordPage()
        {
            // Named XAML elements stay null until this call creates them.
            InitializeComponent();
        }
    }
}
