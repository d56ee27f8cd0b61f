/*
 * Builds a Xamarin.Forms page; InitializeComponent loads its layout from XAML.
 */
namespace rentaLix.Views {
    using Xamarin.Forms;

    public partial class SleepLoraPage : ContentPage {

        public SleepLoraPage() {
            InitializeComponent();
        }
    }
}
