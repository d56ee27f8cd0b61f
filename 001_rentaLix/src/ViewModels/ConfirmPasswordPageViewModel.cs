/*
 * Drives a password-reset screen: it rates a new password's strength as it is read, lets the user
 * show or hide the typed text, and submits the new password to a web service. Initialize first
 * stores the username and code passed in by navigation. ResetPasswordCommand then checks
 * connectivity and the two entries, and builds a PasswordResetModel from those stored values. On
 * success it saves the credentials and navigates to LoginPage. Failures at any step appear as
 * alert popups.
 */
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using rentaLix.AppResource;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.Model;
using rentaLix.ServiceConfiguration;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace rentaLix.ViewModels
{
    public class ConfirmPasswordPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts true so the entry begins masked; ExecuteEyeCommand flips it in step with
        /// EyeOnOff.
        /// </summary>
        public bool IsPassword
        {
            get { return isPassword; }
            set { SetProperty(ref isPassword, value); }
        }
        public GridLength RowHeight
        {
            get { return rowHeight; }
            set { SetProperty(ref rowHeight, value); }
        }
        public string EyeOnOff
        {
            get { return eyeOnOff; }
            set { SetProperty(ref eyeOnOff, value); }
        }
        public Color ProgressColor
        {
            get { return progressColor; }
            set { SetProperty(ref progressColor, value); }
        }
        public double ProgressCount
        {
            get { return progressCount; }
            set { SetProperty(ref progressCount, value); }
        }
        public bool IsValidationPassVisible
        {
            get { return isValidationPassVisible; }
            set { SetProperty(ref isValidationPassVisible, value); }
        }
        public string ValidationText
        {
            get { return validationText; }
            set { SetProperty(ref validationText, value); }
        }
        /// <summary>
        /// The strength indicator is updated inside the getter, not the setter, so every read of
        /// Password reclassifies it and pushes new values into ValidationText, ProgressColor,
        /// ProgressCount and RowHeight.
        /// </summary>
        public string Password
        {
            get
            {
                #region returned 
                // Strong needs a lowercase letter, an uppercase letter, a digit, one of !@#$%^&*
                // and at least 8 characters. Medium needs any two of lowercase, uppercase and
                // digit with at least 5 characters. For example, "Abcd1234!" is strong, "abcd1" is
                // medium and "abc" is weak.
                var strongRegex = new Regex(@"^(?=.*[a-z])(?=.*[A-Z])(?=.*[0-9])(?=.*[!@#$%^&*])(?=.{8,})"); //strong
                var mediumRegex = new Regex(@"^(((?=.*[a-z])(?=.*[A-Z]))|((?=.*[a-z])(?=.*[0-9]))|((?=.*[A-Z])(?=.*[0-9])))(?=.{5,})"); //medium
                #endregion

                // A null or whitespace-only password hides the indicator and collapses its row to
                // zero height. Since this check trims, "   " counts as empty here, but the
                // untrimmed value is still returned.
                if (!string.IsNullOrEmpty(password?.Trim()))
                {
                    // The strong rule is tested first because any strong password with letters
                    // also passes the medium rule.
                    if (strongRegex.IsMatch(password))
                    {
                        ValidationText = AppResources.Strong;
                        IsValidationPassVisible = true;
                        ProgressColor = Color.Green;
                        ProgressCount = 1;        
                        RowHeight = 20;
                    }
                    else if (mediumRegex.IsMatch(password))
                    {
                        ValidationText = AppResources.Medium;
                        IsValidationPassVisible = true;
                        ProgressColor = Color.Blue;
                        ProgressCount = .66;
                        RowHeight = 20;
                    }
                    else
                    {
                        // Anything nonblank that fails both patterns is weak, including a long
                        // password made only of lowercase letters.
                        ValidationText = AppResources.Weak;
                        IsValidationPassVisible = true;
                        ProgressColor = Color.Red;
                        ProgressCount = .33;
                        RowHeight = 20;
                    }
                }
                else
                {
                    // A blank password also hides the general validation message, not only the
                    // strength bar.
                    IsValidationPassVisible = false;
                    IsValidationVisible = false;
                    RowHeight = 0;
                }

                return password;
            }
            // Setting the value only raises the change notification; the strength rating happens
            // when the binding reads the value back.
            set { SetProperty(ref password, value); }
        }
        public bool IsValidationVisible
        {
            get { return isValidationVisible; }
            set { SetProperty(ref isValidationVisible, value); }
        }
        public string ErrorText
        {
            get { return errorText; }
            set { SetProperty(ref errorText, value); }
        }
        public string Username { get; set; }
        /// <summary>
        /// Set only from Initialize, from the navigation parameter of the same name.
        /// </summary>
        public string VerficationCode { get; private set; }


        public string ConfirmPassword
        {
            get { return confirmPassword; }
            set { SetProperty(ref confirmPassword, value); }
        }


        private readonly INavigationService _navigationService;
        private readonly WebServiceManager webServiceManager;
        bool isPassword = true;

        GridLength rowHeight = 0;
        /// <summary>
        /// This initial value must equal the value ExecuteEyeCommand tests for, so the first tap
        /// reveals the password.
        /// </summary>
        string eyeOnOff = "\uF209";
        Color progressColor;
        double progressCount;
        bool isValidationPassVisible;
        string validationText;
        string password;
        bool isValidationVisible;
        string errorText;
        string confirmPassword;

        public ConfirmPasswordPageViewModel(INavigationService navigationService) :  base(navigationService)
        {
            _navigationService = navigationService;
            webServiceManager = new WebServiceManager();
        }


        private DelegateCommand _EyeCommand;
        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        public DelegateCommand EyeCommand =>
            _EyeCommand ?? (_EyeCommand = new DelegateCommand(ExecuteEyeCommand));

        /// <summary>
        /// Toggles EyeOnOff between two fixed values and keeps IsPassword in step, so masking is on
        /// exactly when EyeOnOff holds its initial value.
        /// </summary>
        void ExecuteEyeCommand()
        {
            if (EyeOnOff == "\uF209")
            {
                EyeOnOff = "\uF208";
                IsPassword = false;
            }
            else
            {
                EyeOnOff = "\uF209";
                IsPassword = true;
            }
        }


        private DelegateCommand<string> _ResetPasswordCommand;
        public DelegateCommand<string> ResetPasswordCommand =>
            _ResetPasswordCommand ?? (_ResetPasswordCommand = new DelegateCommand<string>(async (string name) => await ExecuteResetPasswordCommand(name)));

        /// <summary>
        /// The command parameter chooses the action. "Cancel" goes back, "Reset" submits, and any
        /// other value does nothing.
        /// </summary>
        private async Task ExecuteResetPasswordCommand(string name)
        {
            try
            {
                // Cancel is exempt, so the user can leave the page while offline.
                if (!Constants.Internet && name != "Cancel")
                {
                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.No_Internet, AppResources.Checkyourinternetconnection), true);
                    return;
                }

                switch (name)
                {
                    case "Cancel":
                        await _navigationService.GoBackAsync();
                        break;
                    case "Reset":
                        // This alert appears only when both fields are blank. If just one is
                        // blank, the mismatch check below handles it.
                        if (string.IsNullOrEmpty(Password?.Trim()) && string.IsNullOrEmpty(ConfirmPassword?.Trim()))
                        {
                            await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, AppResources.Confirmpasswordcantbeempty), true);
                            return;
                        }

                        // This is an exact, case-sensitive comparison of the untrimmed strings.
                        if (Password != ConfirmPassword)
                        {
                            await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, AppResources.PasswordConfirmPassworddonotmatch), true);

                            return;
                        }

                        IsValidationVisible = false;

                        // Username and VerficationCode come from Initialize; if no parameters were
                        // passed they are still null here.
                        var passwordReset = new PasswordResetModel
                        {
                            UserName = Username,
                            NewPassword = Password,
                            VerificationCode = VerficationCode
                        };


                        // IsBusy spans only the web call. If the call throws, the catch block
                        // clears it.
                        IsBusy = true;
                        var resetPasswordResult = await webServiceManager.ResetToolUserPassword(passwordReset);
                        IsBusy = false;

                        // On success the username goes to Preferences and the password to
                        // SecureStorage before the app navigates to LoginPage.
                        if (resetPasswordResult.IsSuccess)
                        {
                            Preferences.Set("Username", Username);
                            await SecureStorage.SetAsync("Password", Password);

                            await _navigationService.NavigateAsync("LoginPage");

                        }
                        else
                        {
                            // The service's own ErrorMessage is shown as the popup body.
                            await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Failed, resetPasswordResult.ErrorMessage), true);
                        }

                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // This clears IsBusy in case an exception skipped the reset after the web call.
                IsBusy = false;
                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Failed, ex.Message), true);
            }
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // Runs only when parameters were passed. Each `as string` cast gives null when the
            // stored value is not a string.
            if (parameters.Count != 0)
            {
                Username = parameters["Username"] as string;
                VerficationCode = parameters["VerficationCode"] as string;
            }

        }

    }
}
