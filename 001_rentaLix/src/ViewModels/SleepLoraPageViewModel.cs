/*
 * Shows the LoRa tags that belong to the saved user and lets the user put one to sleep for a
 * number of hours. On each navigation to the page, the tag list is fetched with the UserID stored
 * in Preferences and replaces LoraList. The Switchoff command opens a popup that asks for hours.
 * Its callback closes the popup, sends a DeviceSwitchOffReq for the chosen tag and reports the
 * server result in an alert.
 */
using System;
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using rentaLix.AppResource;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.Model;
using rentaLix.Popup;
using rentaLix.ServiceConfiguration;
using Xamarin.Essentials;

namespace rentaLix.ViewModels
{
    public class SleepLoraPageViewModel : ViewModelBase
    {
        readonly INavigationService _navigationService;
        readonly WebServiceManager webServiceManager;
        private ObservableCollection<LoraTagDetailsModel> _LoraList;

        public ObservableCollection<LoraTagDetailsModel> LoraList
        {
            get { return _LoraList; }
            set { SetProperty(ref _LoraList, value); }
        }
        public ObservableCollection<ConfigurationList> ConfigurationList { get; private set; }

        public SleepLoraPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
            webServiceManager = new WebServiceManager();
        }
        #region --- This command is for on press Switch OFF ---
        /// <summary>
        /// The getter builds a new command on every read, with the tapped tag as its parameter.
        /// </summary>
        public DelegateCommand<LoraTagDetailsModel> Switchoff
        {
            get
            { 
                return new DelegateCommand<LoraTagDetailsModel>(async (x) =>
                {
                    try
                    {
                     

                        // The try only covers opening the popup. The request is sent later, when
                        // the popup calls this callback with the hours text.
                        await PopupNavigation.Instance.PushAsync(new SleepLoraPopup(async (hours) =>
                        {
                            await PopupNavigation.Instance.PopAsync();
                            IsBusy = true;
                            LoadingText = AppResources.Pleasewait;
                            // An empty hours string is sent as 0 hours. "8" is converted to 8 by
                            // Convert.ToInt32.
                            var switchOffReq = new DeviceSwitchOffReq
                            {
                                DeviceId = x.LoraTagID,
                                DeviceHours = (hours == "" ? 0 : Convert.ToInt32(hours))
                            };
                            WebServiceResult<bool> response = await webServiceManager.TagOffConfigration(switchOffReq);
                            IsBusy = false;
                            if (response.ErrorCode == 0)
                            {
                                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Information, AppResources.Configrationsavesuccessfully));
                            }
                            else
                            {
                                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, response.ErrorMessage));
                            }
                            return;
                        }));


                        return;
                    }
                    catch (Exception e)
                    {
                        return;
                    }
                    finally
                    {
                        // Runs when the popup has been opened or has failed to open, not when the
                        // request ends.
                        CanExecute = true;
                    }
                });
            }
        }
        #endregion


        // this function is for getting API respose from webservice_manager class and this respose need to bind in view
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                IsBusy = true;
                LoadingText = AppResources.Pleasewait;
                // If no UserID has been saved, Preferences returns the default of 0 and that is
                // sent as the user id.
                WebServiceResult<ObservableCollection<LoraTagDetailsModel>> response = await webServiceManager.LoraUserTagListApi(Preferences.Get("UserID", 0));
                IsBusy = false;
                if (response.ErrorCode == 0)
                {
                    // The fetched collection replaces LoraList, and SetProperty raises the change
                    // notification. On an error code, the list stays as it was.
                    LoraList = response.Data;
                }
                else
                {
                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, response.ErrorMessage));
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
    }
}
