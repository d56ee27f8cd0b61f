using Prism.Navigation;
using System;
using rentaLix.ViewModels;
using Xamarin.Forms;

namespace rentaLix.Views
{
    public partial class CubesListPage : ContentPage
    {
        /// <summary>
        /// Layout comes from the paired XAML file.
        /// </summary>
        public CubesListPage()
        {
            try
            {
                // If XAML loading throws, the exception is swallowed and the page opens partially
                // built.
                InitializeComponent();
            }
            catch (Exception)
            {
            }
        }
    }
}
