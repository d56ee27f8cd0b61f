// Stands in for Rg.Plugins.Popup's PopupPage (written from rentaLix's calls): the base of the app's
// popups, a ContentPage shown above the current page by PopupNavigation. A tap on the background
// closes it unless OnBackgroundClicked returns false; the phone's back button closes the top popup.
using System.Runtime.CompilerServices;
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;

[assembly: InternalsVisibleTo("Device")]

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public BaseAnimation Animation { get; set; }

        protected virtual bool OnBackgroundClicked() => true;

        // A popup is not on the app's modal stack: Page's default would pop a modal page instead.
        protected override bool OnBackButtonPressed() => false;

        internal bool SendBackgroundClick() => OnBackgroundClicked();
    }
}
