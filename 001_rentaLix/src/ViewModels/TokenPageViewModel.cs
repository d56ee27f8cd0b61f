/*
 * Drives the step where a user enters the verification code sent for a password reset. Initialize
 * takes the Username and a Message flag from navigation, and the flag decides whether the
 * validation text shows. AccessNextCommand handles two button names: "Cancel" goes back, and
 * "Token" checks both fields and asks WebServiceManager.ForgotpasswordToken to accept the code. On
 * success it moves to ConfirmPasswordPage with the username and code. Failures and exceptions end
 * in an alert popup.
 */
using System;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using rentaLix.AppResource;
using rentaLix.Model;
using rentaLix.ServiceConfiguration;
using Xamarin.Forms;

namespace rentaLix.ViewModels
{
    public class TokenPageViewModel : ViewModelBase
    {
        private string token;
        private bool isValidationVisible;
        private string errorText;
        private string username;

        #region Constructors

        private readonly INavigationService _navigationService;
        /// <summary>
        /// Each instance creates its own WebServiceManager instead of receiving one through the
        /// constructor.
        /// </summary>
        private readonly WebServiceManager webServiceManager;

        #endregion

        #region Public Properties

        public string Token
        {
            get => token;
            set => SetProperty(ref token, value);
        }

        public bool IsValidationVisible
        {
            get => isValidationVisible;
            set => SetProperty(ref isValidationVisible, value);
        }

        public string ErrorText
        {
            get => errorText;
            set => SetProperty(ref errorText, value);
        }

        public string Username
        {
            get => username;
            set => SetProperty(ref username, value);
        }

        #endregion

        public TokenPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
            webServiceManager = new WebServiceManager();
        }

        #region Command

        private DelegateCommand<string> _AccessNextCommand;

        public DelegateCommand<string> AccessNextCommand =>
            _AccessNextCommand ?? (_AccessNextCommand = new DelegateCommand<string>(async (name) => await ExecuteAccessNextCommand(name)));

        async Task ExecuteAccessNextCommand(string name)
        {
            try
            {
                // The connectivity check runs before the switch; only "Cancel" goes on while offline.
                if (!Constants.Internet && name != "Cancel")
                {
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new GlobalPopUpAndLoading.AlertPop_Up(AppResources.No_Internet, AppResources.Checkyourinternetconnection));
                    return;
                }
                // The name comes from the view's command parameter and is matched
                // case-sensitively; any value other than "Cancel" or "Token" returns with no
                // effect.
                switch (name)
                {
                    case "Cancel":
                        await _navigationService.GoBackAsync();
                        return;
                    case "Token":
                        break;
                    default:
                        return;
                }

                IsBusy = true;

                // Whitespace-only input counts as empty here, but the values sent on are the
                // untrimmed originals.
                if (string.IsNullOrEmpty(Token?.Trim()) || string.IsNullOrEmpty(Username?.Trim()))
                {
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new GlobalPopUpAndLoading.AlertPop_Up(AppResources.Alert, AppResources.UsernameandVerification));
                }
                else
                {
                    IsBusy = true;
                    var result = await webServiceManager.ForgotpasswordToken(Username, Token);
                    // Cleared before navigating or showing the failure popup so the busy indicator
                    // is not left over the next screen.
                    IsBusy = false;
                    if (result.IsSuccess)
                    {
                        await _navigationService.NavigateAsync("ConfirmPasswordPage", new NavigationParameters { { "Username", Username }, { "VerficationCode", Token } });
                    }
                    else
                    {
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new GlobalPopUpAndLoading.AlertPop_Up(AppResources.Failed, result.ErrorMessage));
                    }
                }

                // Also covers the empty-field branch, where only the alert was shown.
                IsBusy = false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Reset here because an exception can skip the assignments above.
                IsBusy = false;
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new GlobalPopUpAndLoading.AlertPop_Up(AppResources.Failed, ex.Message));
            }
        }

        #endregion

        public override void Initialize(INavigationParameters parameters)
        {
            // With no parameters, Username and IsValidationVisible keep their current values.
            if (parameters.Count != 0)
            {
                Username = parameters["Username"] as string;
                var message = parameters["Message"] as string;
                // A missing Message (null) or any value other than "1" shows the validation text.
                if (message == "1")
                {
                    IsValidationVisible = false;
                }
                else
                {
                    IsValidationVisible = true;
                }
            }
        }
    }
}
