using rentaLix.GlobalPopUpAndLoading;
using rentaLix.Helpers;
using rentaLix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CubesListPage : ContentPage
    {
        public CubesListPage()
        {
            InitializeComponent();
            // The XAML bindings, including the item-tap GoToCommand and SearchBleCommand, resolve
            // against this view model.
            BindingContext = new ListOfCubeViewModel();
        }
    }
}
