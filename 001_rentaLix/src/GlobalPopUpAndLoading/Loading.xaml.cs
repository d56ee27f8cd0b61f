using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.GlobalPopUpAndLoading
{
    /// <summary>
    /// The busy overlay of the pages: shown while the page's IsBusy is true, with its LoadingText.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Loading : ContentView
    {
        public Loading()
        {
            InitializeComponent();
        }
    }
}
