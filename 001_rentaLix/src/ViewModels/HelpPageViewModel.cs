/*
 * Builds the help-and-support menu and routes a tapped entry to its page or popup. Each HelpModel
 * carries an Id that ExecuteNextCommand switches on. The Id, not the item's position in HelpList,
 * chooses the destination, so the list order only sets what the user sees.
 */
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using rentaLix.AppResource;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.Model;
using rentaLix.Helpers;
using rentaLix.ServiceConfiguration;
using rentaLix.Views;
using Xamarin.Essentials;

namespace rentaLix.ViewModels
{
    public class HelpPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private ObservableCollection<HelpModel> _HelpList;
        public ObservableCollection<HelpModel> HelpList
        {
            get { return _HelpList; }
            set { SetProperty(ref _HelpList, value); }
        }

        public HelpPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            _navigationService = navigationService;
            Title = AppResources.HelpandSupport;
            // Fixed entries in display order: active devices, configuration, language change and
            // password change. The optional display-mode entry and the remaining entries are
            // appended after them.
            HelpList = new ObservableCollection<HelpModel>
   {
                new HelpModel{
                    Icon = dorneTorIcons.SHELP,
                    Name = AppResources.ActiveDevice,
                    Id=5
                },
                new HelpModel{
                    Id=3,
                    Icon = dorneTorIcons.SETTINGS,
                    Name = AppResources.Configuration
                },
                new HelpModel{
                    Id=6,
                    Icon = dorneTorIcons.GLOBE,
                    Name = AppResources.ChangeLanguage ,
                },
                new HelpModel{
                    Id=9,
                    Icon = dorneTorIcons.PasswordEyeClose,
                    Name = AppResources.ChangePassword
                },


            };
            // The display-mode entry is added only when the IsDisplayMode preference is exactly
            // 'No'. A missing preference reads as the empty default and skips it, which leaves
            // seven entries instead of eight.
            if (Preferences.Get("IsDisplayMode", "") == "No")
            {
                HelpList.Add(new HelpModel
                {
                    Id = 7,
                    Icon = "\uF301",
                    Name = AppResources.DisplayMode
                });
            }
            HelpList.Add(new HelpModel
            {
                Id = 2,
                Icon = dorneTorIcons.Glossary,
                Name = AppResources.Glossary
            });
            HelpList.Add(new HelpModel
            {
                Id = 4,
                Icon = dorneTorIcons.FILMSTRIP,
                Name = AppResources.HowToVideos
            });
            HelpList.Add(new HelpModel { Id = 8, Icon = dorneTorIcons.CHAT, Name = AppResources.support });

        }
        #region <- Commands->
        DelegateCommand<HelpModel> _NextCommand;
        public DelegateCommand<HelpModel> NextCommand => _NextCommand ?? (_NextCommand = new DelegateCommand<HelpModel>(async (HelpModel x) => await ExecuteNextCommand(x)));
        async Task ExecuteNextCommand(HelpModel helpModel)
        {
            try
            {
                // An Id with no matching case does nothing.
                switch (helpModel.Id)
                {
                    case 1:
                        await _navigationService.NavigateAsync("NavigatingScreenPage");
                        break;

                    case 2:
                        // Glossary (Id 2) and Configuration (Id 3) open the same Glossary page.
                        // The Id passed under key '0' is the only difference between the two
                        // calls.
                        await _navigationService.NavigateAsync("Glossary", ("0", helpModel.Id));
                        break;

                    case 3:
                        await _navigationService.NavigateAsync("Glossary", ("0", helpModel.Id));
                        break;

                    case 4:
                        await _navigationService.NavigateAsync("UserGuidePage");
                        break;

                    case 5:
                        await _navigationService.NavigateAsync("ActiveDevice");
                        break;

                    case 6:
                        // Language change is a popup. The callback it is given navigates with an
                        // absolute URI, rebuilding the stack from the dashboard down to the home
                        // page.
                        await PopupNavigation.Instance.PushAsync(new ChangeLanguage(async () =>
                         {
                             await _navigationService.NavigateAsync("/DashBoardPage/NavigationPage/HomePage");
                         }));
                        break;

                    case 7:
                        await PopupNavigation.Instance.PushAsync(new DisplayMode());
                        break;

                    case 8:
                        await _navigationService.NavigateAsync("MessageSupportPage");
                        break;
                    case 9:
                        await _navigationService.NavigateAsync("ChangePassword");
                        break;
                }

            }
            catch (Exception e)
            {
                // Navigation or popup failures are written to the console and otherwise ignored.
                Console.WriteLine(e.Message);
            }
        }

        #endregion
    }

}
