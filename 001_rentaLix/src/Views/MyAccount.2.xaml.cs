using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAccount : ContentPage
    {
        /// <summary>
        /// Page shows bound account fields; a Loading overlay shares the root Grid.
        /// </summary>
        public MyAccount()
        {
            // Must run first so the XAML spans and overlay exist.
            InitializeComponent();
        }
    }
}
