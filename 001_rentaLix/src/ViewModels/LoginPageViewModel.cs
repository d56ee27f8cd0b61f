/*
 * Backs the login screen. It binds the username and password fields and a show-password toggle,
 * restores saved credentials when it is built, and runs the login, forgot-password and sign-up
 * actions through one command keyed by a string. A successful login goes through WebServiceManager
 * and stores the returned account fields in Preferences and the password in SecureStorage. It then
 * sends the user to finish registration or to change a first-time password, or it registers the
 * device token and routes to the home, message or alert-detail page. The language command saves
 * the typed credentials under temporary keys and sets a flag that the next constructor reads, so
 * the fields survive the page being rebuilt.
 */
using Prism.Commands;
using Prism.Navigation;
using rentaLix.Model;
using rentaLix.ServiceConfiguration;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.AppResource;
using System.Threading.Tasks;

namespace rentaLix.ViewModels
{
    public class LoginPageViewModel : ViewModelBase
    {
        double _ScaleLogo;
        /// <summary>
        /// Starts true so the password entry is masked; ExecuteEyeCommand flips it together with
        /// EyeOnOff.
        /// </summary>
        bool isPassword = true;
        public bool IsPassword
        {
            get
            {
                return isPassword;
            }

            set
            {
                SetProperty(ref isPassword, value);
            }
        }
        public double ScaleLogo
        {
            get
            {
                return _ScaleLogo;
            }

            set
            {
                SetProperty(ref _ScaleLogo, value);
            }
        }
        /// <summary>
        /// Glyph shown on the eye button. Its starting value is the one ExecuteEyeCommand treats as
        /// the masked state, so it must stay paired with isPassword starting as true.
        /// </summary>
        string eyeOnOff = "\uf209";
        public string EyeOnOff
        {
            get
            {
                return eyeOnOff;
            }

            set
            {
                SetProperty(ref eyeOnOff, value);
            }
        }
        string _AppVersion;
        public string AppVersion
        {
            get
            {
                return _AppVersion;
            }

            set
            {
                SetProperty(ref _AppVersion, value);
            }
        }
        string username;
        public string Username
        {
            get
            {
                return username;
            }

            set
            {
                SetProperty(ref username, value);
            }
        }
        double _Opecity;
        public double Opecity
        {
            get
            {
                return _Opecity;
            }

            set
            {
                SetProperty(ref _Opecity, value);
            }
        }
        string password;
        public string Password
        {
            get
            {
                return password;
            }

            set
            {
                SetProperty(ref password, value);
            }
        }
        /// <summary>
        /// The getter below reads the stored preference, not this field, so the bound value
        /// persists across launches; the field only feeds SetProperty's change notification.
        /// </summary>
        public bool remenberMe;
        public bool RemenberMe
        {
            get
            {
                // Defaults to true when the key has never been written, so the constructor tries
                // to restore saved credentials on a first run as well.
                return Preferences.Get("remenberMe", true);
            }
            set
            {
                // Persists the flag together with whatever username and password are typed at that
                // moment; a null password is stored as an empty string.
                Preferences.Set("remenberMe", value);
                Preferences.Set("Username", username);
                SecureStorage.SetAsync("Password", password ?? "");
                SetProperty(ref remenberMe, value);
            }
        }
        private readonly INavigationService _navigationService;
        private readonly WebServiceManager webServiceManager;
        /// <summary>
        /// Builds its own WebServiceManager and fills the version label and, when available, the
        /// credential fields. It writes the backing fields directly, so no change notifications are
        /// raised here.
        /// </summary>
        public LoginPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            _navigationService = navigationService;
            webServiceManager = new WebServiceManager();
            // Android shows the version string; other platforms show the build string.
            string appVersion = Device.RuntimePlatform == "Android" ? AppInfo.VersionString : AppInfo.BuildString;
            AppVersion = "dorneTor Version " + appVersion;
            // A language change rebuilds this page. The flag set by LanguageOptionsCommand makes
            // this instance restore the temporary credentials instead of the saved ones, and
            // clearing the flag limits that to this one construction.
            if (Preferences.Get("IsChangeLanguage", false))
            {
                username = Preferences.Get("UsernameTemp", "");
                // Blocks on the SecureStorage task with .Result because a constructor cannot
                // await.
                password = SecureStorage.GetAsync("PasswordTemp").Result;
                Preferences.Set("IsChangeLanguage", false);
            }
            else
            {
                // Only reached when no language change is pending; RemenberMe reads the stored
                // preference.
                if (RemenberMe)
                {
                    username = Preferences.Get("Username", "");
                    password = SecureStorage.GetAsync("Password").Result;
                }
            }
        }
        DelegateCommand _EyeCommand;
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public DelegateCommand EyeCommand => _EyeCommand ?? (_EyeCommand = new DelegateCommand(ExecuteEyeCommand));

        /// <summary>
        /// Toggles the glyph and the masking together. Any glyph other than the masked one switches
        /// back to masked.
        /// </summary>
        void ExecuteEyeCommand()
        {
            if (EyeOnOff == "\uf209")
            {
                EyeOnOff = "\uf208";
                IsPassword = false;
            }
            else
            {
                EyeOnOff = "\uf209";
                IsPassword = true;
            }
        }
        DelegateCommand<string> _LoginCommand;
        /// <summary>
        /// The parameter names the action ("Login", "Forgot" or "Signup"). The command reports
        /// itself disabled while IsBusy is true, and it is created once and cached.
        /// </summary>
        public DelegateCommand<string> LoginCommand =>
            _LoginCommand ?? (_LoginCommand = new DelegateCommand<string>(async (name) =>
            {
                await ExecuteLoginCommand(name);
            }, (name) =>
            {
                return !IsBusy;
            }));

        /// <summary>
        /// Runs the action named by the string. Every path ends in the finally block that clears
        /// IsBusy, and any exception is written to the console and shown in a failure popup.
        /// </summary>
        public async Task ExecuteLoginCommand(string name)
        {
            try
            {
                switch (name)
                {
                    case "Login":
                        {
                            // Constants.Internet gates only the login path; forgot-password and
                            // sign-up navigate without checking it.
                            if (Constants.Internet)
                            {
                                IsBusy = true;
                                LoadingText = AppResources.logininprocessing;
                                // Input made only of whitespace counts as empty, but the untrimmed
                                // values are what the server receives.
                                if (!string.IsNullOrEmpty(Username?.Trim()))
                                {
                                    if (!string.IsNullOrEmpty(Password?.Trim()))
                                    {
                                        AccountModelReq accountModelReq = new AccountModelReq()
                                        {
                                            Username = Username,
                                            Password = Password,
                                            Platform = Device.RuntimePlatform,
                                            AppName = AppNames.dorneTor
                                        };
                                        // ErrorCode 0 means success; any other value shows the
                                        // server's ErrorMessage in a popup.
                                        var result = await webServiceManager.UserLoginAsync(accountModelReq);
                                        if (result.ErrorCode == 0)
                                        {
                                            // A User-role account with unfinished sign-up gets the
                                            // raw login data passed to CompleteRegistration, and
                                            // nothing is stored. Other roles skip this check even
                                            // when their sign-up is unfinished.
                                            if (!result.Data.IsSignUpCompleted && result.Data.Roleid == (int)Role.User)
                                            {
                                                var navigationParameters = new NavigationParameters()
                                                {
                                                    { "UserData", result.Data }
                                                };
                                                await _navigationService.NavigateAsync("CompleteRegistration", navigationParameters);
                                            }
                                            else
                                            {
                                                // Persists the session: the token, user name, user
                                                // id, full name and role, plus IsDefaultConfigSet
                                                // under "Initial". Only the password goes to
                                                // SecureStorage. These writes happen before the
                                                // password-change check, so both branches below see
                                                // them.
                                                Preferences.Set("access_token", result.Data.access_token);
                                                Preferences.Set("Username", result.Data.UserName);
                                                Preferences.Set("UserID", result.Data.User_Idx);
                                                await SecureStorage.SetAsync("Password", Password);
                                                Preferences.Set("Name", result.Data.FullName);
                                                Preferences.Set("RoleID", result.Data.Roleid);
                                                Preferences.Set("Initial", result.Data.IsDefaultConfigSet);
                                                // An account whose password was never changed goes
                                                // to FirstTimeChangePassword with its user name and
                                                // skips device-token registration.
                                                if (!result.Data.IsPasswordChanged)
                                                {
                                                    var navParameters = new NavigationParameters()
                                                    {
                                                        { "UserName", result.Data.UserName },
                                                    };
                                                    await _navigationService.NavigateAsync("FirstTimeChangePassword", navParameters);
                                                }
                                                else
                                                {
                                                    // Describes this device for token registration. It
                                                    // uses the stored notification token and serial
                                                    // number (empty strings if never saved), and
                                                    // IsOnProduction is fixed to false.
                                                    LogOutModel logOutModel = new LogOutModel()
                                                    {
                                                        IsCommonPassword = result.Data.IsCommonPassword,
                                                        DeviceToken = Preferences.Get("NotificationToken", ""),
                                                        DeviceOS = Device.RuntimePlatform,
                                                        UserID = result.Data.User_Idx,
                                                        SerialNo = Preferences.Get("SerialNumber", ""),
                                                        IsOnProduction = false,
                                                        AppName = AppNames.dorneTor,
                                                        AppVersion = AppInfo.VersionString,
                                                        PhoneModel = DeviceInfo.Model,
                                                        PhoneName = DeviceInfo.Name,
                                                        Manufacturer = DeviceInfo.Manufacturer,
                                                        VersionString = DeviceInfo.VersionString,
                                                        Idiom = DeviceInfo.Idiom.ToString()
                                                    };
                                                    // On success the returned id is stored as TokenIDx
                                                    // and NavigationPage picks the landing page.
                                                    // NavigationPage is async void, so this method does
                                                    // not wait for that navigation.
                                                    var tokenResult = await webServiceManager.SavaAppToken(logOutModel);
                                                    if (tokenResult.ErrorCode == 0)
                                                    {
                                                        Preferences.Set("TokenIDx", tokenResult.Data);
                                                        NavigationPage();
                                                    }
                                                    else
                                                    {
                                                        await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Failed, tokenResult.ErrorMessage), true);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Failed, result.ErrorMessage), true);
                                        }
                                    }
                                    else
                                    {
                                        await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, AppResources.UsernameandPasswordshould), true);
                                    }
                                }
                                else
                                {
                                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, AppResources.UsernameandPasswordshould), true);
                                }
                            }
                            else
                            {
                                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.No_Internet, AppResources.Checkyourinternetconnection), true);
                            }
                            break;
                        }
                    case "Forgot":
                        // Passes the current username, possibly null, so the forgot-password page
                        // can prefill it.
                        await _navigationService.NavigateAsync("ForgotPasswordPage", new NavigationParameters() { { "Username", Username } });
                        break;
                    case "Signup":
                        {

                            await _navigationService.NavigateAsync("AccessKeyPage");
                            break;
                        }
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Failed, e.Message), true);
            }
            finally
            {
                // Runs after every branch, including the early validation popups, so IsBusy never
                // stays set after an attempt.
                IsBusy = false;
            }
        }


        /// <summary>
        /// Consumes any pending NotificationClass.Id, clearing it before navigating so a later
        /// login does not reuse it. With no id it opens the home page, with a message notification
        /// the message page, and otherwise it fetches the alert and opens its detail page. The
        /// leading slash makes each target an absolute Prism path, which resets the navigation
        /// stack.
        /// </summary>
        public async void NavigationPage()
        {
            var id = NotificationClass.Id;
            NotificationClass.Id = null;
            if (string.IsNullOrEmpty(id))
                await _navigationService.NavigateAsync("/DashBoardPage/NavigationPage/HomePage");
            else
            {
                if (NotificationClass.IsMessage)
                {
                    await NavigationService.NavigateAsync("/DashBoardPage/NavigationPage/MessagePage");
                }
                else
                {
                    // GetAlertDetail returns null on failure, so the detail page can receive a
                    // null Sender.
                    var result = await GetAlertDetail(id);
                    NavigationParameters navparameters = new NavigationParameters()
                    {
                        { "Sender", result }
                    };

                    await NavigationService.NavigateAsync("/DashBoardPage/NavigationPage/AlertListPage/AlertDetailPage", navparameters);
                }
            }
        }
        /// <summary>
        /// Fetches an alert for the stored UserID, or 0 if none is stored. An exception and a null
        /// result both yield null, and IsBusy is cleared on either path.
        /// </summary>
        private async Task<AlertModel> GetAlertDetail(string id)
        {
            try
            {
                IsBusy = true;
                WebServiceResult<AlertModel> result = await webServiceManager.GetAlertDetails(id, Preferences.Get("UserID", 0));
                return result?.Data;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }
        DelegateCommand _LanguageOptionsCommand;

        /// <summary>
        /// Saves the typed credentials under temporary keys and sets IsChangeLanguage before
        /// showing the language popup. The popup's callback reloads the login page, and the new
        /// page's constructor picks the values up.
        /// </summary>
        public DelegateCommand LanguageOptionsCommand => _LanguageOptionsCommand ?? (_LanguageOptionsCommand = new DelegateCommand(async () =>
          {
              try
              {
                  Preferences.Set("UsernameTemp", username);
                  await SecureStorage.SetAsync("PasswordTemp", password ?? "");
                  Preferences.Set("IsChangeLanguage", true);
                  // Android navigates to the absolute "/LoginPage", which replaces the stack;
                  // other platforms push "LoginPage" relative to the current page.
                  if (Device.RuntimePlatform == "Android")
                  {
                      await PopupNavigation.Instance.PushAsync(new ChangeLanguage(async () =>
                      {
                          await _navigationService.NavigateAsync("/LoginPage");
                      }), true);
                  }
                  else
                  {
                      await PopupNavigation.Instance.PushAsync(new ChangeLanguage(async () =>
                      {
                          await _navigationService.NavigateAsync("LoginPage");
                      }), true);
                  }

              }
              catch (Exception e)
              {
                  // Errors are only logged here; no popup is shown.
                  Console.WriteLine(e.Message);
              }
          }));
    }
}
