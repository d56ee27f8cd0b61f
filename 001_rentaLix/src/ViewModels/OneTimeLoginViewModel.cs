/*
 * Signs the user in again without a form, using the username kept in preferences and the password
 * kept in secure storage. ExecuteLoginCommand checks connectivity, then the device token, then the
 * app version, and either offers an update or hands over to LoginCheck. LoginCheck logs in, stores
 * session values, registers the device token and calls NavigationPage. NavigationPage uses any
 * pending notification id to choose the start page, with GetAlertDetail fetching alerts. When a
 * session check or the login fails, the user is sent to LoginPage, and UpdateCommand resumes
 * LoginCheck when the update is postponed.
 */
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using rentaLix.AppResource;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.Model;
using rentaLix.ServiceConfiguration;
using rentaLix.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace rentaLix.ViewModels
{
    public class OneTimeLoginViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        readonly WebServiceManager webServiceManager;
        public OneTimeLoginViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
            webServiceManager = new WebServiceManager();
        }
        /// <summary>
        /// Filled by ExecuteLoginCommand from storage and read by LoginCheck, so LoginCheck relies
        /// on ExecuteLoginCommand having run first.
        /// </summary>
        public string Username { get; private set; }
        public string Password { get; private set; }

        private bool _IsUpdate;
        public bool IsUpdate { get { return _IsUpdate; } set { SetProperty(ref _IsUpdate, value); } }

        /// <summary>
        /// Starts true; ExecuteLoginCommand sets it false when the server marks the update as
        /// required.
        /// </summary>
        private bool _Isrequired = true;
        public bool Isrequired { get { return _Isrequired; } set { SetProperty(ref _Isrequired, value); } }
      


        /// <summary>
        /// async void, so callers cannot await it and exceptions are only caught inside; a missing
        /// stored username becomes an empty string.
        /// </summary>
        public async void ExecuteLoginCommand()
        {
            try
            {
              
                Username = Xamarin.Essentials.Preferences.Get("Username", "");
                Password = await Xamarin.Essentials.SecureStorage.GetAsync("Password");
                IsBusy = true;
                LoadingText = AppResources.logininprocessing;
                // Without a connection nothing is sent: after a one-second pause the
                // InternetConnectivity page is pushed as a modal over the current main page.
                if (Constants.Internet)
                {
                    var deviceDetails = new DeviceDetailsModel
                    {
                        AppName = AppNames.dorneTor.ToString(),
                        DeviceToken = Xamarin.Essentials.Preferences.Get("NotificationToken", ""),
                        Manufacturer = DeviceInfo.Manufacturer,
                        PhoneModel = DeviceInfo.Model,
                        SerialNo = Xamarin.Essentials.Preferences.Get("SerialNumber", "")
                    };

                    var respons = await webServiceManager.CheckUserTokenAsync(deviceDetails);
                    // A non-zero ErrorCode or an empty DeviceToken in the reply means the stored
                    // session cannot be reused, so the user goes to LoginPage.
                    if (respons.ErrorCode != 0 || string.IsNullOrEmpty(respons.Data.DeviceToken))
                    {
                        await _navigationService.NavigateAsync(nameof(LoginPage));
                        return;
                    }

                    var appDetails = new AppDetails()
                    {
                        AppName = rentaLix.Model.AppNames.dorneTor,
                        Platform = Device.RuntimePlatform,
                        CurrentVersion = (Device.RuntimePlatform == "Android" ? AppInfo.VersionString : AppInfo.BuildString)
                    };
                    var resp = await webServiceManager.CheckLatestAppVersionAsync(appDetails);
                       if (resp.Data != null)
                      {

                        // When an update is available the login waits: IsUpdate shows the prompt
                        // and LoginCheck runs only through UpdateCommand; with no update, or no
                        // data in the reply, the login continues at once.
                        if (resp.Data.UpdateAvailable)
                        {
                            IsUpdate = true;
                            if (resp.Data.UpdateRequired) Isrequired = false;
                        }
                        else
                        {
                            LoginCheck();
                        }
                    }
                    else LoginCheck();

                    


                }
                else
                {
                    await Task.Delay(1000);
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new InternetConnectivity(), true);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                IsBusy = false;
            }
        }


        /// <summary>
        /// async void; it sends whatever Username and Password hold at the time, so it depends on
        /// ExecuteLoginCommand having loaded them.
        /// </summary>
        public async void LoginCheck()
        {
            try
            {

                LoadingText = AppResources.logininprocessing;
                var model = new AccountModelReq()
                {
                    Username = Username,
                    Password = Password,
                    Platform = Device.RuntimePlatform,
                    AppName = AppNames.dorneTor
                };
                var response = await webServiceManager.UserLoginAsync(model);
                    // On success the session values are saved: access token, user name, user id,
                    // full name, the default-config flag, and the password written back to secure
                    // storage.
                    if (response.ErrorCode == 0) 
                    {
                        Xamarin.Essentials.Preferences.Set("access_token", response.Data.access_token);
                        Xamarin.Essentials.Preferences.Set("Username", response.Data.UserName);
                        Xamarin.Essentials.Preferences.Set("UserID",response.Data.User_Idx);
                        await Xamarin.Essentials.SecureStorage.SetAsync("Password", Password);
                        Xamarin.Essentials.Preferences.Set("Name",response.Data.FullName);
                        Xamarin.Essentials.Preferences.Set("Initial",response.Data.IsDefaultConfigSet);

                        // Device, app and user details are sent to SavaAppToken; IsOnProduction is
                        // sent as false, and the notification token and serial number default to
                        // empty strings.
                        var logOutModel = new LogOutModel()
                        {
                            IsCommonPassword = response.Data.IsCommonPassword,
                            DeviceToken = Xamarin.Essentials.Preferences.Get("NotificationToken", ""),
                            DeviceOS = Device.RuntimePlatform,
                            UserID = response.Data.User_Idx,
                            SerialNo = Xamarin.Essentials.Preferences.Get("SerialNumber", ""),
                            IsOnProduction = false,
                            AppName = AppNames.dorneTor,
                            AppVersion = Xamarin.Essentials.AppInfo.VersionString,
                            PhoneModel = Xamarin.Essentials.DeviceInfo.Model,
                            PhoneName = Xamarin.Essentials.DeviceInfo.Name,
                            Manufacturer = Xamarin.Essentials.DeviceInfo.Manufacturer,
                            VersionString = Xamarin.Essentials.DeviceInfo.VersionString,
                            Idiom = Xamarin.Essentials.DeviceInfo.Idiom.ToString(),

                        };

                        var credentialsResult = await webServiceManager.SavaAppToken(logOutModel);
                        // Only a successful registration saves the returned TokenIDx and continues
                        // to NavigationPage; otherwise the error is shown and the user goes to
                        // LoginPage.
                        if (credentialsResult.ErrorCode == 0)
                        {
                            Xamarin.Essentials.Preferences.Set("TokenIDx",credentialsResult.Data);
                            NavigationPage();
                        }
                        else
                        {
                            await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Failed, credentialsResult.ErrorMessage));
                            await _navigationService.NavigateAsync(nameof(LoginPage));
                        }
                        



                    }
                    else
                    {
                        await _navigationService.NavigateAsync(nameof(LoginPage));
                    }
                 
              
            }
            catch (Exception)
            {
                // An exception during login or token registration also falls back to LoginPage,
                // and the finally block then clears the busy flag in every case.
                await _navigationService.NavigateAsync(nameof(LoginPage));
            }
            finally
            {
                IsBusy = false;
            }
        }


        public async void NavigationPage()
        {
            // The pending notification id is read and cleared before navigating, so it is handled
            // only once.
            var id = NotificationClass.Id;
            NotificationClass.Id = null;
            if (!string.IsNullOrEmpty(id))
            {
                if (NotificationClass.IsMessage)
                {
                    // Paths starting with "/" are absolute in Prism and replace the current
                    // navigation stack with DashBoardPage and the pages under it.
                    await _navigationService.NavigateAsync("/DashBoardPage/NavigationPage/MessagePage");
                }
                else
                {
                    // The alert is fetched by id for the stored user and passed as "Sender"; it is
                    // null if the fetch fails.
                    var aleertModel = await GetAlertDetail(id);
                    NavigationParameters parameters = new NavigationParameters { { "Sender", aleertModel } };
                    await _navigationService.NavigateAsync("/DashBoardPage/NavigationPage/AlertListPage/AlertDetailPage", parameters);

                }
                
            }
            else
            {
            
                await _navigationService.NavigateAsync("/DashBoardPage/NavigationPage/HomePage");
            }

        }
        async Task<AlertModel> GetAlertDetail(string id)
        {
            try
            {
                IsBusy = true;
                var resp = await webServiceManager.GetAlertDetails(id, Xamarin.Essentials.Preferences.Get("UserID", 0));
                // Gives null when the response is null; exceptions are swallowed and also lead to
                // null.
                return resp?.Data;
            }
            catch (Exception)
            {

               
            }
            finally
            {
                IsBusy = false;
            }
            return null;
        }


       

        public DelegateCommand<string> UpdateCommand => new DelegateCommand<string>(async x =>
        {
            try
            {
                CanExecute = false;
                // "Later" hides the prompt and resumes the login; any other parameter opens the
                // app's store page, one address for iOS and another for all other platforms. A
                // null parameter throws in Equals and the catch swallows it.
                if (x.Equals("Later"))
                {
                 IsUpdate=false;
                 IsBusy = true;
                 LoginCheck();
                }
                else
                {
                    await Launcher.OpenAsync(new Uri(Device.RuntimePlatform == "iOS" ? "https://itunes.apple.com/us/app/dornetor/id1200756802?ls=1&mt=8" : "https://play.google.com/store/apps/details?id=com.dornetor.uwatchapp"));
                }
            }
            catch (Exception)
            {
               
            }
            finally
            {
                // CanExecute blocks repeat taps while the handler runs, and is restored even after
                // an error.
                CanExecute = true;
            }

        },x=> CanExecute);

    }

   
}
