/*
 * Code-behind for a compiled XAML page with no logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TokenPage : ContentPage
	{
		public TokenPage ()
		{
			// Builds the controls declared in the page's XAML.
			InitializeComponent ();
		}
	}
}
