/*
 * Displays an image passed by navigation: Initialize stores the image source and title from the
 * parameters, and the page copies that source onto its image control whenever it appears.
 */
using Prism.Navigation;
using rentaLix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImagePage : ContentPage
    {
        public ImagePage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Assumes the binding context is an ImageViewModel.
            var viewModel = BindingContext as ImageViewModel;
            ImageUrl.Source = viewModel.Image;
        }
    }

    public class ImageViewModel : ViewModelBase
    {
        public ImageViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        public Xamarin.Forms.UriImageSource Image { get; set; }

        public override void Initialize(INavigationParameters parameters)
        {
            // Empty parameters leave Image and Title unchanged.
            if (parameters.Count != 0)
            {
               // Null if the value isn't a UriImageSource.
               Image= parameters["Image"] as UriImageSource;
                Title = parameters["Title"] as string;
            }
        }
    }
}
