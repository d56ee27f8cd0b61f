/*
 * Code-behind for an alert list page. When the page appears it takes its AlertListViewModel from
 * the binding context and clears the list selection. Scrolling near the end of the loaded count
 * requests another page, and checkbox changes set the view model's IsDelete flag. The handlers
 * rely on the view model captured in OnAppearing.
 */
using Prism.Navigation;
using System;
using System.Linq;
using rentaLix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertListPage : ContentPage
    {
        private AlertListViewModel ViewModelBase;
        public AlertListPage()
        {
           try
            {
                InitializeComponent();
            }
            catch(Exception ex)
            {

            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Stays null if the binding context is another type; the scroll check then matches
            // nothing, because comparisons against a null int? are false.
            ViewModelBase = this.BindingContext as AlertListViewModel;
            if (list.SelectedItem != null)
            {
                // Clearing the selection lets the same item raise a selection change again.
                list.SelectedItem = null;
            }
        }
        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            try
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Loads more once the last visible index is within three of TotalCount. For
                    // example, with TotalCount 19, indices 16 to 19 trigger a load and TotalCount
                    // becomes 38.
                    if (e.LastVisibleItemIndex == ViewModelBase?.TotalCount || e.LastVisibleItemIndex == ViewModelBase?.TotalCount - 1 || e.LastVisibleItemIndex == ViewModelBase?.TotalCount - 2 || e.LastVisibleItemIndex == ViewModelBase?.TotalCount - 3) {

                        ViewModelBase.TotalCount += 19;
                        ViewModelBase.PageIndex++;
                        await ViewModelBase.GetList ();
                    }
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {

        }

        private void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var result = ViewModelBase.AlertList.Where(x => x.IsCheckBox);
            // IsDelete is true when at least one alert has IsCheckBox set.
            ViewModelBase.IsDelete = result.Count() > 0 ? true : false;
        }
    }
}
