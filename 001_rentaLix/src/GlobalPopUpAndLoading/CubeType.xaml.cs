using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace rentaLix.GlobalPopUpAndLoading
{
    public partial class CubeType : ContentView
    {
        /// <summary>
        /// View takes its IsCube, CubeList and commands from the inherited BindingContext.
        /// </summary>
        public CubeType()
        {
            // Builds the XAML tree, including the named list cubeCollection.
            InitializeComponent();
        }
    }
}
