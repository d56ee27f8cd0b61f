/*
 * Login page that hands Xamarin.Essentials' location-when-in-use permission to a shared helper
 * whenever it appears.
 */
namespace rentaLix.Views
{
    using Helpers;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs on every appearance, so the check repeats when the user navigates back here.
        /// </summary>
        protected async override void OnAppearing()
        {
            await CommanHelper.CheckAndRequestPermissionAsync(new Permissions.LocationWhenInUse());
        }
    }
}
