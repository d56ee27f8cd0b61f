/*
 * Loads the devices tied to the serial number saved in preferences as soon as the view model is
 * built, and lets the user sign each one out. ApiData fills DeviceList and replaces blank phone
 * models with a localized placeholder. DeactivateCommand removes entries from that same list after
 * signing the chosen device out. Signing out the active entry clears the stored login data on the
 * device and restarts navigation at the login page; any other entry is signed out through the web
 * service by its token index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Prism.Navigation;
using rentaLix.AppResource;
using rentaLix.Model;
using rentaLix.ServiceConfiguration;
using Prism.Commands;
using rentaLix.GlobalPopUpAndLoading;
using Rg.Plugins.Popup.Services;

namespace rentaLix.ViewModels
{
    public class ActiveDeviceViewModel : ViewModelBase
    {
        #region DECLARATION

        public ObservableCollection<AppTokenModel> deviceList;

        private readonly INavigationService _navigationService;
        private readonly WebServiceManager webServiceManager;
        #endregion

        #region PROPERTIES

        public ObservableCollection<AppTokenModel> DeviceList
        {
            get { return deviceList; }
            set
            {
                SetProperty(ref deviceList, value);
            }

        }
        #endregion

        #region * ** CONSTRUCTOR FUNCTIONS**

        public ActiveDeviceViewModel(INavigationService navigationService) : base(navigationService)
        {
            _navigationService = navigationService;
            webServiceManager = new WebServiceManager();
            // ApiData is async void and not awaited, so construction returns before DeviceList is
            // set, and it stays null until the call completes.
            this.ApiData();
        }
        #endregion

        #region API FUNCTION
        public async void ApiData()
        {
            try
            {
                string SerialNumber;
                // An unset preference gives an empty serial, which is still sent to the service.
                SerialNumber = Xamarin.Essentials.Preferences.Get("SerialNumber", "");
                this.IsBusy = true;
                WebServiceResult<ObservableCollection<AppTokenModel>> Response = await webServiceManager.MyActiveDeviceApi(SerialNumber);
                if (Response.IsSuccess)
                {
                    // Blank models are replaced in place before the list is assigned, e.g. a
                    // device with a null PhoneModel shows the Unknown text.
                    foreach (var item in Response.Data)
                    {
                        if (string.IsNullOrEmpty(item.PhoneModel))
                        {
                            item.PhoneModel = AppResources.Unknown;
                        }
                    }
                    DeviceList = Response.Data;
                }
                else
                {
                    this.IsBusy = false;
                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, Response.ErrorMessage));
                }

            }
            catch (Exception ex)
            {
                // The exception is dropped without an alert; the finally block still clears
                // IsBusy.
                return;

            }
            finally
            {
                this.IsBusy = false;

            }
        }
        #endregion

        #region COMMAND FUNCTION

        public DelegateCommand<AppTokenModel> DeactivateCommand
        {
            get
            {
                // A new command is built on each read of the property; it holds no state of its
                // own and works only through x and DeviceList.
                return new DelegateCommand<AppTokenModel>(async (x) =>
                {

                    try
                    {
                        

                        this.IsBusy = true;
                        // The active entry makes no service call. Its token, user name, user id,
                        // name and the password in secure storage are cleared, and the leading
                        // slash in the Prism path resets the navigation stack to the login page.
                        if (x.IsActive)
                        {
                            Xamarin.Essentials.Preferences.Set("access_token", "");
                            Xamarin.Essentials.Preferences.Set("Username", "");
                            Xamarin.Essentials.Preferences.Set("UserID", 0);
                            Xamarin.Essentials.SecureStorage.Remove("Password");
                            Xamarin.Essentials.Preferences.Set("Name", "");
                            await _navigationService.NavigateAsync("/LoginPage");
                        }
                        else
                        {
                            var result = await webServiceManager.LogOutActiveDeviceApi(x.DeviceToken_idx);
                            // A non-zero ErrorCode keeps the entry in the list and shows the
                            // service's message.
                            if (result.ErrorCode != 0)
                            {
                                this.IsBusy = false;
                                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, result.ErrorMessage));
                                return;
                            }
                        }
                        // The entry is removed locally once signed out, and DeviceList must
                        // already be loaded or this throws and is caught below.
                        DeviceList.Remove(x);
                        this.IsBusy = false;

                    }
                    catch (Exception ex)
                    {
                        this.IsBusy = false;
                        return;
                    }





                });
            }
        }

        #endregion




    }
}
