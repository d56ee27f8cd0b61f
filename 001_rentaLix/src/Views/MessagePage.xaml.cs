/*
 * Shows a paged list of messages whose source depends on the page title: Inbox loads with argument
 * 0, and any other title loads with 1 when the page appears. OnAppearing takes the view model from
 * BindingContext and resets its paging state. Scrolling to the item at index Count fetches the
 * next page, so OnAppearing must run first to set ViewModel.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using rentaLix.AppResource;
using rentaLix.ViewModels;

namespace rentaLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagePage : ContentPage
    {
        public MessagePage()
        {
            InitializeComponent();

        }

        public MessagePageViewModel ViewModel { get; private set; }      

        protected override void OnAppearing()
        {
            base.OnAppearing();
                       
            if (list.SelectedItem != null)
            {
                list.SelectedItem = null;
            }
          
            ViewModel = BindingContext as MessagePageViewModel;
            // Resets paging so that each appearance starts again from page 0 with a window of 9.
            ViewModel.PageIndex = 0;
            ViewModel.Count = 9;
            if (Title == AppResources.Inbox)
                this.ViewModel.LoadData(0);
            else
                this.ViewModel.LoadData(1);
        }

        private void list_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var visibleItemIndex = e.LastVisibleItemIndex;
                    // With Count 9, reaching index 9 sets Count to 18 and PageIndex to 1. A null
                    // ViewModel makes this test false.
                    if (visibleItemIndex == ViewModel?.Count)
                    {
                        ViewModel.Count = ViewModel.Count + 9;
                        ViewModel.PageIndex++;
                        if (Title == AppResources.Inbox)
                            this.ViewModel.LoadData(0);
                        else if (Title == AppResources.Sent)
                            this.ViewModel.LoadData(1);
                    }
                });
            }
            catch (Exception) { }
        }

        // Shows or hides the message types under the header (Xamarin.Forms 5 has no Expander).
        private void Header_Tapped(object sender, EventArgs e) => ViewModel.IsExpanded = !ViewModel.IsExpanded;
    }
}
