/*
 * Builds the side-menu data for the dashboard: the app version label, the user's stored name, an
 * unread-message badge and the list of menu entries. The constructor fills an eight-entry menu and
 * then removes one entry based on the stored role. GetList refreshes the badge from the web
 * service on demand. NavigateCommand turns a tapped entry into a Prism navigation, and the logout
 * entry also calls the logout API and clears the stored token first.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using rentaLix.AppResource;
using rentaLix.Model;
using rentaLix.ServiceConfiguration;
using Xamarin.Essentials;

namespace rentaLix.ViewModels
{
    public class DashBoardPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Points to the most recently constructed instance, so other code can reach the live
        /// dashboard model; it is overwritten on each construction.
        /// </summary>
        public static DashBoardPageViewModel Current;
        string _AppVersion;
        public string AppVersion
        {
            get { return _AppVersion; }
            set { SetProperty(ref _AppVersion, value); }
        }
        ObservableCollection<PageModel> pageList;
        /// <summary>
        /// Read once when the object is created, so a later change to the "Name" preference is not
        /// shown until Name is set again.
        /// </summary>
        string _Name = Preferences.Get("Name", "");
        public ObservableCollection<PageModel> PageList
        {
            get { return pageList; }
            set { SetProperty(ref pageList, value); }
        }
        public string Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value); }
        }

        string _MessageCount;
        bool _IsMessageCount;
        public string MessageCount
        {
            get { return _MessageCount; }
            set { SetProperty(ref _MessageCount, value); }
        }
        public bool IsMessageCount
        {
            get { return _IsMessageCount; }
            set { SetProperty(ref _IsMessageCount, value); }
        }
        readonly INavigationService _navigationService;

        public WebServiceManager webServiceManager;

        public DashBoardPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            _navigationService = navigationService;
            webServiceManager = new WebServiceManager();
            Current = this;
            // Android shows the version string, while other platforms show the build string.
            string Version = Device.RuntimePlatform == "Android" ? AppInfo.VersionString : AppInfo.BuildString;
            AppVersion = "dorneTor Version " + Version;

            // Each entry's PageName is the Prism route segment used by ExecuteNavigateCommand, and
            // IsMessage is true only on the message entry.
            PageList = new ObservableCollection<PageModel>()
            {
                new PageModel(){
                    Icon = "\uF2DC",
                    Title = AppResources.Home,
                    PageName = "HomePage",
                    IsMessage = false
                },
                new PageModel(){
                    Icon = "\uF175",
                    Title = AppResources.Cubes,
                    PageName = "CubesListPage",
                    IsMessage = false
                },

                 new PageModel(){
                    Icon = "\uF175",
                    Title = "LORA Tag",
                    PageName = "TagListt",
                    IsMessage = false
                },

                new PageModel(){
                    Icon = "\uFFD0",
                    Title = AppResources.Alerts,
                    PageName = "AlertListPage",
                    IsMessage = false
                },
                new PageModel()
                {
                    Icon = "\uF365",
                    Title = AppResources.Message,
                    PageName = "MessagePage",
                    IsMessage = true
                },

                new PageModel()
                {
                    Icon = "\uF2D6",
                    Title = AppResources.HelpandSupport,
                    PageName = "HelpPage"
                },


                new PageModel()
                {
                    Icon = "\uF004",
                    Title = AppResources.MyAccount,
                    PageName = "MyAccount"
                },

                new PageModel()
                {
                    Icon = "\uF343",
                    Title = AppResources.Logout,
                    PageName = "LoginPage",
                    IsMessage = false
                },
            };
            // Index 1 is the Cubes entry and index 2 is the "LORA Tag" entry, so role User loses
            // Cubes and every other role loses the tag entry, leaving seven items either way.
            if (Preferences.Get("RoleID", 0) == (int)Role.User)
            {
                PageList.RemoveAt(1);
            }
            else
            {
                PageList.RemoveAt(2);
            }
        }
        /// <summary>
        /// Data must be integer text for Convert.ToInt32: "3" sets IsMessageCount true with
        /// MessageCount "3", while "0" sets it false; null or empty Data leaves both values
        /// unchanged.
        /// </summary>
        public async void GetList()
        {
            var respons = await webServiceManager.MessageCount(Preferences.Get("UserID", 0));
            if (!string.IsNullOrEmpty(respons.Data))
            {
                IsMessageCount = Convert.ToInt32(respons.Data) > 0 ? true : false;
                MessageCount = respons.Data;
            }
        }

        DelegateCommand<PageModel> _NavigateCommand;
        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        public DelegateCommand<PageModel> NavigateCommand => _NavigateCommand ?? (_NavigateCommand = new DelegateCommand<PageModel>(ExecuteNavigateCommand));

        private async void ExecuteNavigateCommand(PageModel SelectedMenuItem)
        {
            // Logout is detected by comparing against the localized title, not by PageName.
            if (SelectedMenuItem.Title == AppResources.Logout)
            {
                LoadingText = AppResources.Hangon;
                IsBusy = true;
                await webServiceManager.LogOutApi();
                IsBusy = false;
                Preferences.Set("access_token", "");
                // The leading slash makes this an absolute Prism navigation, which replaces the
                // whole stack with the login page.
                await _navigationService.NavigateAsync("/NavigationPage/" + SelectedMenuItem.PageName);
            }
            else
            {
                // No leading slash, so the page is navigated relative to the current page.
                await _navigationService.NavigateAsync("NavigationPage/" + SelectedMenuItem.PageName);
            }
        }
    }
}
