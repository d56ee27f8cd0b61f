/*
 * Loads this page from its XAML; the code-behind adds no logic of its own.
 */
using Xamarin.Forms;

namespace rentaLix.Views
{
    public partial class NavigatingScreenPage : ContentPage
    {
        public NavigatingScreenPage()
        {
            InitializeComponent();
        }
    }
}
