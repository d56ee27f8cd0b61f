/*
 * Xamarin.Forms page whose layout is declared in its paired XAML file.
 */
using Xamarin.Forms;

namespace rentaLix.Views
{
    public partial class ActiveDevice : ContentPage
    {
        public ActiveDevice()
        {
            // Builds the XAML-declared controls, so it must run before they are used.
            InitializeComponent();
        }
    }
}
