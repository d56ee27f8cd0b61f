/*
 * Xamarin.Forms page whose constructor builds its layout from the paired XAML markup.
 */
using Xamarin.Forms;

namespace rentaLix.Views
{
    public partial class AccessKeyPage : ContentPage
    {
        public AccessKeyPage()
        {
            InitializeComponent();
        }
    }
}
