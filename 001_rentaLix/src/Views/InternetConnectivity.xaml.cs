/*
 * Page whose button shows a refresh indicator for a fixed two seconds, and which leaves the
 * Android back key to its default handling.
 */
namespace rentaLix.Views
{
    using System;
    using System.Threading.Tasks;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;    

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InternetConnectivity : ContentPage
    {
        public InternetConnectivity()
        {
            InitializeComponent();
            Refresh.IsRefreshing=false;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            Refresh.IsRefreshing=true;
            // The await lets the UI keep running while the indicator stays visible.
            await Task.Delay(2000);
            Refresh.IsRefreshing=false;
        }

        /// <summary>
        /// Returning false lets the default back navigation go ahead; true would cancel it.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // 當使用者按下Android 內建的Back按鍵時會觸發
            return false;
        }
    }
}
