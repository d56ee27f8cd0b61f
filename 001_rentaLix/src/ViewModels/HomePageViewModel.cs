/*
 * Backs the home menu. It builds the page tiles, trims them by role, asks the server whether a
 * popup should be shown on arrival, and routes tile taps, handling the Logout tile separately.
 * Language switching is toggled here and applied through the override of the base class's
 * ExecuteLanguageCommand.
 */
using rentaLix.Model;
using rentaLix.Views;
using Prism.Commands;
using Prism.Navigation;
using rentaLix.AppResource;
using rentaLix.ServiceConfiguration;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using rentaLix.Popup;
using Xamarin.Essentials;
using Xamarin.Forms;
using System;
using rentaLix.Helpers;
using System.Collections.ObjectModel;

namespace rentaLix.ViewModels
{
    public class HomePageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;

        public WebServiceManager webServiceManager;
        public DelegateCommand<PageModel> NavigateCommand { get; set; }

        private ObservableCollection<PageModel> pageList;
        public ObservableCollection<PageModel> PageList
        {
            get { return pageList; }
            set { SetProperty(ref pageList, value); }
        }

        private string appVersion;
        public string AppVersion
        {
            get { return appVersion; }
            set { SetProperty(ref appVersion, value); }
        }

        public HomePageViewModel(INavigationService navigationService) : base(navigationService)
        {
            _navigationService = navigationService;
          
            webServiceManager = new WebServiceManager();
            NavigateCommand = new DelegateCommand<PageModel>(async (x) => await ExecuteNavigateCommand(x));
            // Removal further down is by index, so this order matters: Cubes is at index 0 and
            // LoraTag at index 2.
            PageList = new ObservableCollection<PageModel>
            {
                new PageModel{ Icon=dorneTorIcons.IMAGES , Title=AppResources.Cubes , PageName="CubesListPage"},
                new PageModel{ Icon=dorneTorIcons.SHELP,Title=AppResources.Alerts,PageName="AlertListPage"},
                new PageModel{ Icon=dorneTorIcons.IMAGES,Title=AppResources.LoraTag,PageName="TagListt"},
                new PageModel{ Icon="\uF2D7",Title=AppResources.Help,PageName="HelpPage"},
                new PageModel{ Icon=dorneTorIcons.PROFILE,Title=AppResources.Logout,PageName="LoginPage"},
            };
            // Queued on the main thread, so the popup request runs after the constructor returns.
            // UserID and TokenIDx default to 0 when they are not stored.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                PopupFilter popUpFilter = new PopupFilter()
                {
                    AppName = (AppNames)Constants.AppName,
                    UserID = Preferences.Get("UserID", 0),
                    DeviceToken = Preferences.Get("TokenIDx", 0)
                };
                var result = await webServiceManager.GetPopup(popUpFilter);
                // ErrorCode 0 means a popup exists. Its content is loaded from a URL built from
                // Constants.ImageUrl, with the same user id, app name and device token as query
                // values.
                if (result.ErrorCode == 0)
                {
                    await PopupNavigation.Instance.PushAsync(new InformationPopUp(Constants.ImageUrl + "dornetor/Home/userpopup?Userid=" + Preferences.Get("UserID", 0) + "&AppName=" + Constants.AppName + "&DeviceToken=" + Preferences.Get("TokenIDx", 0)));
                }
            });
            // Users whose RoleID equals Role.User lose Cubes and see Alerts, LoraTag, Help and
            // Logout. Every other role loses LoraTag and sees Cubes, Alerts, Help and Logout.
            if (Preferences.Get("RoleID", 0) == (int)Role.User)
            {
                PageList.RemoveAt(0);

            }
            else
            {
                PageList.RemoveAt(2);
            }
        }

        private async Task ExecuteNavigateCommand(PageModel obj)
        {
           
            PageModel SelectedMenuItem = obj;
            // Logout is recognised by its localised title, so this check depends on the same
            // AppResources.Logout string used to build the tile.
            if (SelectedMenuItem.Title == AppResources.Logout)
            {
                IsBusy = true;
                await webServiceManager.LogOutApi();
                IsBusy = false;
                // After the logout call, the stored access token is blanked and the stack is reset
                // to a new NavigationPage holding the login page. Other tiles open inside the
                // dashboard's navigation page.
                Preferences.Set("access_token", "");
                await this._navigationService.NavigateAsync($"/NavigationPage/{SelectedMenuItem.PageName}");
            }
            else
            {
                await this._navigationService.NavigateAsync($"/DashBoardPage/NavigationPage/{SelectedMenuItem.PageName}");

            }
        }
        public DelegateCommand LanguageOptionsCommand
        {
            get => _LanguageOptionsCommand ??
                (_LanguageOptionsCommand = new DelegateCommand(() =>
                {
                    // LastIsLanguage holds the toggle state; each tap flips it and copies the new
                    // value to IsLanguageVisible.
                    LastIsLanguage=IsLanguageVisible =!LastIsLanguage;
                }));
        }
        bool LastIsLanguage;
        DelegateCommand _LanguageOptionsCommand;
        /// <summary>
        /// Applies the chosen language, reloads the home page with an absolute URI, then hides the
        /// language list.
        /// </summary>
        public override async void ExecuteLanguageCommand(LanguageModel x)
        {
            CommanHelper.LanguageChangeHelper(x);
            await this._navigationService.NavigateAsync("/DashBoardPage/NavigationPage/HomePage");
            IsLanguageVisible = false;
        }
    }
}
