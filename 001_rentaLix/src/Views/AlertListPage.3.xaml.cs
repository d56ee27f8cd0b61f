using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using rentaLix.ViewModels;

namespace rentaLix.Views
{
  [XamlCompilation (XamlCompilationOptions.Compile)]
  public partial class AlertListPage : ContentPage
  {
    public AlertListPage ()
    {
      InitializeComponent ();

    }
    

    async void HandleScrolled (object sender, ItemsViewScrolledEventArgs e)
    {

      // Loads more only when the last visible index is within three of TotalCount; a null
      // ViewModelBase makes every comparison false, so nothing runs.
      if (e.LastVisibleItemIndex == ViewModelBase?.TotalCount || e.LastVisibleItemIndex == ViewModelBase?.TotalCount - 1 || e.LastVisibleItemIndex == ViewModelBase?.TotalCount - 2 || e.LastVisibleItemIndex == ViewModelBase?.TotalCount - 3) {

        // Raising TotalCount before the await moves the threshold, so further scroll events during
        // the fetch don't trigger another load.
        ViewModelBase.TotalCount += 19;
        ViewModelBase.PageIndex++;
        await ViewModelBase.GetList ();
      }      
    }
  }
}
