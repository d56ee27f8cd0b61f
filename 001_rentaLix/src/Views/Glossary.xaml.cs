/*
 * Shows Loader while webciew navigates and hides it when each navigation completes.
 */
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Glossary : ContentPage
    {
        public Glossary()
        {
            // Must run first so the XAML-named fields exist before the handlers attach.
            InitializeComponent();

            webciew.Navigating += (s, e) => Loader.IsVisible = true;

            webciew.Navigated += (s, e) => Loader.IsVisible = false;
        }
    }
}
