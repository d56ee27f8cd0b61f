/*
 * Lists four help topics; tapping one opens ImagePage with a help-screen image downloaded from the
 * server and the topic's title. NextCommand maps each topic's Id to an image file name and a
 * localized title, builds the image URI from Constants.BaseUrl, and uses CanExecute to block
 * repeat taps.
 */
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using rentaLix.AppResource;
using rentaLix.Model;
using rentaLix.ServiceConfiguration;
using rentaLix.Views;
using Xamarin.Forms;

namespace rentaLix.ViewModels
{
   public class NavigatingScreenPageViewModel:ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private ObservableCollection<HelpModel> _NavigateList;
        public ObservableCollection<HelpModel> NavigateList
        {
            get { return _NavigateList; }
            set { SetProperty(ref _NavigateList, value); }
        }
        public NavigatingScreenPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            _navigationService = navigationService;
            // Ids 1 to 4 must match the cases in NextCommand; Name is the localized title shown in
            // the list.
            NavigateList = new ObservableCollection<HelpModel>
            {
            new HelpModel{ Id=1, Icon="ﴵ",Name=AppResources.Alert},
            new HelpModel{ Id=2, Icon="\uF175",Name=AppResources.Cube},
              new HelpModel{ Id=3, Icon="\uF35C",Name=AppResources.Menu},
                new HelpModel{Id=4, Icon="\uF365",Name=AppResources.Message}
            };
        }

        public DelegateCommand<HelpModel> NextCommand => new DelegateCommand<HelpModel>((HelpModel x) =>
        {
            try
            {

                CanExecute = false;
                var screenName = string.Empty;
                var screenTitle = string.Empty;
                // An Id without a case leaves both strings empty, so the image name becomes just
                // ".png".
                switch (x.Id)
                {
                    case 1:
                        screenName = "myAlert";
                        screenTitle = AppResources.Alert;
                        break;
                    case 2:
                        screenName = "Cubes";
                        screenTitle = AppResources.Cube;
                        break;
                    case 3:
                        screenName = "menu";
                        screenTitle = AppResources.Menu;
                        break;
                    case 4:
                        screenName = "Messages";
                        screenTitle = AppResources.Message;
                        break;
                }
                // For example, Id 2 gives BaseUrl, then the help-screens folder, then "Cubes.png".
                var HelpScreenUrl = Constants.BaseUrl + "HelpScreens/dorneTor/Android/";
                // CachingEnabled lets the downloaded image be reused instead of fetched again.
                NavigationParameters navigationParameter = new NavigationParameters { { "Image", new UriImageSource { Uri=new Uri(HelpScreenUrl+ screenName + ".png"),CachingEnabled=true} }, { "Title", screenTitle } };
                // The navigation call is not awaited, so the finally block restores CanExecute as
                // soon as navigation has started.
                _navigationService.NavigateAsync(nameof(ImagePage), navigationParameter);

            }
            catch (Exception)
            {

            }
            finally
            {
                // Exceptions, such as a null topic, are ignored, and the finally block restores
                // CanExecute whatever happened.
                CanExecute = true;
            }
        },x=> CanExecute
        );
    }
}
