/*
 * Builds the page from its XAML and adds no behavior of its own.
 */
using Xamarin.Forms;

namespace rentaLix.Views
{
    public partial class AlertMap : ContentPage
    {
        public AlertMap()
        {
            InitializeComponent();
        }
    }
}
