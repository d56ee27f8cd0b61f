using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePassword : ContentPage
    {
        /// <summary>
        /// No code-behind logic; the view model is wired by Prism's ViewModelLocator.
        /// </summary>
        public ChangePassword()
        {
            // Must run first; it builds the XAML controls and bindings.
            InitializeComponent();
        }
    }
}
