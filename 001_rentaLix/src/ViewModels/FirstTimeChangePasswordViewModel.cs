/*
 * Drives the forced password-change screen. It grades the new password's strength as the view
 * reads it, checks the confirmation against it, and on save sends a reset request for the user
 * name passed in through navigation. The Password and ConfirmPassword getters do the validation
 * work, so each read by a binding or by SaveFunction refreshes the strength bar, the error flags
 * and the eye-toggle visibility. SaveFunction relies on that refreshed state and stops on an
 * empty, mismatched or red-graded password before calling WebServiceManager.ResetPassword. A
 * successful reset stores the credentials on the device and restarts navigation at the login page.
 */
using Plugin.Multilingual;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.Text.RegularExpressions;
using rentaLix.AppResource;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.Model;
using rentaLix.Helpers;
using rentaLix.ServiceConfiguration;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace rentaLix.ViewModels
{
    public class FirstTimeChangePasswordViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly WebServiceManager webServiceManager;

         /// <summary>
         /// Strength bar state written by the Password getter: a fill fraction of 0.33, 0.66 or 1
         /// with red, blue or green, plus the grade label and whether it is shown.
         /// </summary>
         double progressCount;
         Color progressColor;
         string validationText;
         bool isValidationPassVisible;
        private int _UserID;
        private bool _IsPasswordErrorVisible;
        private bool _IsConfirmPasswordVisible;
        private string _PasswordErrorMessage;
        private string _ConfirmPasswordErrorMessage;
        private DelegateCommand _EyeCommand;
        private DelegateCommand _ConfEyeCommand;
        private bool _IsEyeOnOff;
        private bool _IsConfEyeOnOff;

        public System.Windows.Input.ICommand SaveCommand { get; set; }
        public System.Windows.Input.ICommand CancelCommand { get; set; }

        /// <summary>
        /// Height of the strength row, set to 20 while a non-blank password is graded and to 0
        /// otherwise, so the row collapses when there is nothing to grade.
        /// </summary>
        Xamarin.Forms.GridLength rowHeight = 0;
        public GridLength RowHeight
        {
            get { return rowHeight; }
            set { SetProperty(ref rowHeight, value); }
        }


        /// <summary>
        /// Both entries start masked and paired with the PasswordEyeOpen icon; the eye commands
        /// keep each icon and its masking flag in step.
        /// </summary>
        bool _IsPassword=true;
        bool _IsConfPassword = true;
        string _EyeOnOff = dorneTorIcons.PasswordEyeOpen;
        string _ConfEyeOnOff = dorneTorIcons.PasswordEyeOpen;
        /// <summary>
        /// IsBusy starts false, so no busy indicator shows until a save is in flight.
        /// </summary>
        public FirstTimeChangePasswordViewModel(INavigationService navigationService) : base(navigationService)
        {
            _navigationService = navigationService;
           
            webServiceManager = new WebServiceManager();
            SaveCommand = new Command(SaveFunction);
            // Cancel only pops this page; nothing is validated or saved.
            CancelCommand = new Command(() =>
            {
                _navigationService.GoBackAsync();
            });
            this.IsBusy = false;
        }
        public double ProgressCount
        {
            get { return progressCount; }
            set { SetProperty(ref progressCount, value); }
        }
        public Color ProgressColor
        {
            get { return progressColor; }
            set { SetProperty(ref progressColor, value); }
        }
        public string ValidationText
        {
            get { return validationText; }
            set { SetProperty(ref validationText, value); }
        }

        public bool IsValidationPassVisible
        {
            get { return isValidationPassVisible;}
            set { SetProperty(ref isValidationPassVisible, value); }
        }
        public int UserID
        {
            get { return _UserID; }
            set { SetProperty(ref _UserID, value); }
        }

        public bool IsPasswordErrorVisible
        {
            get { return _IsPasswordErrorVisible; }
            set { SetProperty(ref _IsPasswordErrorVisible, value); }
        }
        public bool IsConfirmPasswordVisible
        {
            get { return _IsConfirmPasswordVisible; }
            set { SetProperty(ref _IsConfirmPasswordVisible, value); }
        }
        public string PasswordErrorMessage
        {
            get { return _PasswordErrorMessage; }
            set { SetProperty(ref _PasswordErrorMessage, value); }
        }

        public string ConfirmPasswordErrorMessage
        {
            get { return _ConfirmPasswordErrorMessage; }
            set { SetProperty(ref _ConfirmPasswordErrorMessage, value); }
        }

        public DelegateCommand EyeCommand => _EyeCommand ?? (_EyeCommand = new DelegateCommand(ExecuteEyeCommand));

        /// <summary>
        /// The icon string itself is the toggle state. PasswordEyeOpen switches to PasswordEyeClose
        /// and unmasks the entry; any other value switches back to open and masked.
        /// </summary>
        void ExecuteEyeCommand()
        {
            if(EyeOnOff == dorneTorIcons.PasswordEyeOpen)
            {
                EyeOnOff = dorneTorIcons.PasswordEyeClose;
                IsPassword = false;
            }
            else
            {
                EyeOnOff = dorneTorIcons.PasswordEyeOpen;
                IsPassword = true;
            }
        }

        public DelegateCommand ConfEyeCommand => _ConfEyeCommand ?? (_ConfEyeCommand = new DelegateCommand(ExecuteConfEyeCommand));

        /// <summary>
        /// Same toggle for the confirmation entry, using its own icon and masking flag.
        /// </summary>
        void ExecuteConfEyeCommand()
        {
            if (ConfEyeOnOff == dorneTorIcons.PasswordEyeOpen)
            {
                ConfEyeOnOff = dorneTorIcons.PasswordEyeClose;
                IsConfPassword = false;
            }
            else
            {
                ConfEyeOnOff = dorneTorIcons.PasswordEyeOpen;
                IsConfPassword = true;
            }
        }
        public bool IsPassword
        {
            get { return _IsPassword; }
            set { SetProperty(ref _IsPassword, value); }
        }
        public bool IsConfPassword
        {
            get { return _IsConfPassword; }
            set { SetProperty(ref _IsConfPassword, value); }
        }
        public string EyeOnOff
        {
            get { return _EyeOnOff; }
            set { SetProperty(ref _EyeOnOff, value); }
        }
        public string ConfEyeOnOff
        {
            get { return _ConfEyeOnOff; }
            set { SetProperty(ref _ConfEyeOnOff, value); }
        }

        /// <summary>
        /// True only while the matching entry holds non-blank text, as set by the Password and
        /// ConfirmPassword getters.
        /// </summary>
        public bool IsEyeOnOff
        {
            get { return _IsEyeOnOff; }
            set { SetProperty(ref _IsEyeOnOff, value); }
        }
        public bool IsConfEyeOnOff
        {
            get { return _IsConfEyeOnOff; }
            set { SetProperty(ref _IsConfEyeOnOff, value); }
        }
        async void SaveFunction()
        {
            // Without a connection nothing is validated; the else branch only shows the
            // no-internet popup.
            if (Constants.Internet)
            {

                // Reading Password here runs its getter, which re-grades the text and may set
                // ProgressColor to red before the check further down.
                if (string.IsNullOrEmpty(Password?.Trim()))
                {
                    IsPasswordErrorVisible = true;
                    return;
                }
                else
                {
                    IsPasswordErrorVisible = false;
                }

                // The comparison is exact and untrimmed, so 'abc ' and 'abc' count as a mismatch.
                // Reading ConfirmPassword also refreshes its error message.
                if(Password != ConfirmPassword)
                {
                    IsConfirmPasswordVisible = true;
                    return;
                }
                else
                {
                    IsConfirmPasswordVisible = false;
                }
                // A weak grade stops the save with no popup; the strength label already reads
                // Weak. For example, 'abcd' matches neither regex and is graded red.
                if (progressColor == Color.Red)
                {
                    return;
                }
                if (!IsPasswordErrorVisible && !IsConfirmPasswordVisible)
                {
                    IsBusy = true;
                    // Sends the user name received in Initialize together with the untrimmed new
                    // password.
                    PasswordResetModel passwordResetModel = new PasswordResetModel
                    {
                        UserName = Username,
                        NewPassword = Password,
                        IsSelfChanged = true
                    };
                    var result = await webServiceManager.ResetPassword(passwordResetModel);
                    IsBusy = false;
                    // ErrorCode 0 means success. Any other code shows the server's ErrorMessage
                    // and leaves the user on this page to try again.
                    if (result.ErrorCode == 0)
                    {
                        await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Thankyou, "Password changed successfully"));
                        // The new password goes to secure storage and the user name to
                        // preferences. The leading slash in '/LoginPage' then resets the
                        // navigation stack, so this page is not left underneath.
                        await SecureStorage.SetAsync("Password", Password);
                        Preferences.Set("Username", Username);
                        await _navigationService.NavigateAsync("/LoginPage");
                    }
                    else
                    {
                        await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, result.ErrorMessage));
                    }
                }
            }
            else
            {
                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.No_Internet, AppResources.Checkyourinternetconnection));
            }
        }

        private string _Username;
        public string Username
        {
            get
            {
                return _Username;
            }
            set
            {
                SetProperty(ref _Username, value);
            }
        }
        private string _ConfirmPassword;
        public string ConfirmPassword
        {
            get
            {
               
                // The mismatch is judged against the raw _Password field, so reading this getter
                // does not re-grade the password.
                if (!string.IsNullOrWhiteSpace(_ConfirmPassword))
                {
                    IsConfEyeOnOff = true;
                    if (string.IsNullOrWhiteSpace(_ConfirmPassword) || string.IsNullOrEmpty(_ConfirmPassword))
                    {
                        IsConfirmPasswordVisible = true;
                        ConfirmPasswordErrorMessage = AppResources.PleaseFillConfirmPassword;
                    }
                    else if (_Password != _ConfirmPassword)
                    {
                        IsConfirmPasswordVisible = true;
                        ConfirmPasswordErrorMessage = AppResources.PasswordAndConfirmPasswordShouldMatch;
                    }
                    else
                    {
                        IsConfirmPasswordVisible = false;
                    }
                }
                else
                {
                    // A blank confirmation hides its eye toggle but leaves
                    // IsConfirmPasswordVisible as it was.
                    IsConfEyeOnOff = false;
                }
                return _ConfirmPassword;
            }
            set
            {
                SetProperty(ref _ConfirmPassword, value);
            }
        }
        private string _Password;
        public string Password
        {
            get
            {
                // Only text that is non-blank after trimming is graded. Blank or whitespace-only
                // input hides the grade, the error and the eye toggle.
                if (!string.IsNullOrEmpty(_Password?.Trim()))
                {
                    IsEyeOnOff = true;
                    IsPasswordErrorVisible = false;
                    // Strong needs a lower-case letter, an upper-case letter, a digit, one of
                    // !@#$%^&* and at least 8 characters, all checked as lookaheads from the
                    // start, e.g. 'Abcdefg1!'. Medium needs any two of lower, upper and digit plus
                    // at least 5 characters, e.g. 'abc12'. Anything else is Weak, such as 'Abcd'
                    // (only 4 characters) or 'abcdef' (letters of one case only).
                    Regex regexStrong = new Regex(@"^(?=.*[a-z])(?=.*[A-Z])(?=.*[0-9])(?=.*[!@#$%^&*])(?=.{8,})");
                    Regex regexMedium = new Regex(@"^(((?=.*[a-z])(?=.*[A-Z]))|((?=.*[a-z])(?=.*[0-9]))|((?=.*[A-Z])(?=.*[0-9])))(?=.{5,})");
                    // Strong is tested first because every strong password also satisfies the
                    // medium pattern.
                    if (regexStrong.IsMatch(_Password))
                    {                        
                        ValidationText = AppResources.Strong;
                        this.IsValidationPassVisible = true;
                        this.ProgressColor = Color.Green;
                        this.ProgressCount = 1;
                        RowHeight = 20;
                       
                    }
                    else if (regexMedium.IsMatch(_Password))
                    {
                        ValidationText = AppResources.Medium;
                        this.IsValidationPassVisible = true;
                        this.ProgressColor = Color.Blue;
                        this.ProgressCount = 0.66;
                        RowHeight = 20;
                    }
                    else
                    {
                        ValidationText = AppResources.Weak;
                        this.IsValidationPassVisible = true;
                        this.ProgressColor = Color.Red;
                        this.ProgressCount = 0.33;
                        RowHeight = 20;
                        
                    }
                }
                else
                {
                    IsEyeOnOff = false;
                    IsValidationPassVisible = false;
                    IsPasswordErrorVisible = false;
                    RowHeight = 0;
                }
                return _Password;
              
            }
            set
            {
                SetProperty(ref _Password, value);
            }
        }
        /// <summary>
        /// Reads the user name under the 'UserName' key whenever any parameter is passed; the later
        /// ResetPassword call sends this value. The error messages are seeded here so their labels
        /// have text before either getter sets them.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            if (parameters.Count != 0)
            {
                this.Username = parameters["UserName"] as string;
            }
            IsConfirmPasswordVisible = false;
            IsPasswordErrorVisible = false;
            PasswordErrorMessage = AppResources.PleaseFillPassword;
            ConfirmPasswordErrorMessage = AppResources.PasswordAndConfirmPasswordShouldMatch;
        }
    }
}
