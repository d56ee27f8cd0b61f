/*
 * Xamarin.Forms page whose content is built from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TagListt : ContentPage
    {
        public TagListt()
        {
            // Builds the XAML-declared controls before the page is used.
            InitializeComponent();
        }
    }
}
