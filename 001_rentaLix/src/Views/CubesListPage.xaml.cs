/*
 * Xamarin.Forms page code-behind that loads its XAML, then has CreateCubeItem build each row of
 * its item list.
 */
using Prism.Navigation;
using System;
using rentaLix.ViewModels;
using Xamarin.Forms;

namespace rentaLix.Views
{
    public partial class CubesListPage : ContentPage
    {
        public CubesListPage()
        {
            try
            {
                InitializeComponent();
                // This must follow InitializeComponent, which is what assigns the XAML-named
                // ItemList.
                ItemList.ItemTemplate = new DataTemplate(CreateCubeItem);
            }
            catch (Exception)
            {
            }
        }
    }
}
