/*
 * Backs a change-password screen with three password entries, each with a show/hide toggle. Live
 * feedback is worked out inside the property getters, and a save command checks the input and
 * sends the change to the web service. Reading OldPassword, NewPassword or ConfirmPassword runs
 * that field's checks again and updates the error flags and the eye-toggle visibility flags. For
 * the new password, the same read also updates a strength label, colour, progress value and row
 * height. SaveFunction reads the same getters, so the strength colour it tests is current, and it
 * refuses to submit while that colour is red. On success the new password goes into secure
 * storage, and going back is left to the popup's callback.
 */
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.Text.RegularExpressions;
using System.Windows.Input;
using rentaLix.Model;
using rentaLix.ServiceConfiguration;
using rentaLix.AppResource;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace rentaLix.ViewModels
{
    /// <summary>
    /// Each entry has three pieces of state: its text, an IsPassword* masking flag flipped by an
    /// EyeCommand*, and an IsEyeOnOff* flag that the text's getter sets while the text is
    /// non-blank.
    /// </summary>
    public class ChangePasswordViewModel : ViewModelBase
    {
        /// <summary>
        /// Used by both CancelFunction and the success callback in SaveFunction to leave the page.
        /// </summary>
        readonly INavigationService _navigationService;
        readonly WebServiceManager webServiceManager;
        public ICommand SaveCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        #region Password_Eye

        /// <summary>
        /// The _IsPassword* fields start true, so every entry opens masked; the _EyeOnOff* fields
        /// start at the glyph code that the Execute* toggles treat as the masked state.
        /// </summary>
        private bool _IsPasswordOld = true;
        private DelegateCommand _EyeCommandOld;
        private string _EyeOnOffOld = "\uF209";
        /// <summary>
        /// The _IsEyeOnOff* fields start false, so the toggles stay hidden until the matching
        /// getter sees non-blank text.
        /// </summary>
        private bool _IsEyeOnOffOld = false;
        private bool _IsPasswordNew = true;
        private bool _IsEyeOnOffNew = false;
        private bool _IsEyeOnOffConf = false;
        private DelegateCommand _EyeCommandNew;
        private DelegateCommand _EyeCommandConf;
        private string _EyeOnOffNew = "\uF209";
        private string _EyeOnOffConf = "\uF209";
        private bool _IsPasswordConf = true;
        /// <summary>
        /// Only the NewPassword getter assigns it: 0.33, 0.66 or 1.0 for weak, medium or strong.
        /// </summary>
        private double progressCount;
        private string validationText;

        /// <summary>
        /// Only the NewPassword getter assigns it; SaveFunction reads this field directly and will
        /// not submit while it equals Color.Red.
        /// </summary>
        private Color progressColor;

        private bool isValidationPassVisible;
        public DelegateCommand EyeCommandOld
        {
            get
            {
                // Created on first read and cached, so the binding keeps getting the same command
                // instance.
                return _EyeCommandOld ?? (_EyeCommandOld = new DelegateCommand(ExecuteEyeCommandOld));
            }
        }

        /// <summary>
        /// The current glyph string decides the branch: from the first code it switches to the
        /// second and unmasks the entry (IsPasswordOld false), otherwise it switches back and masks
        /// it. Setting EyeOnOffOld anywhere else would change which branch the next tap takes.
        /// </summary>
        private void ExecuteEyeCommandOld()
        {
            if (EyeOnOffOld == "\uF209")
            {
                EyeOnOffOld = "\uF208";
                IsPasswordOld = false;
            }
            else
            {
                EyeOnOffOld = "\uF209";
                IsPasswordOld = true;
            }
        }

        /// <summary>
        /// Set by the OldPassword getter: true while the entry holds non-blank text, so the eye
        /// toggle shows only when there is something to reveal.
        /// </summary>
        public bool IsEyeOnOffOld
        {
            get => _IsEyeOnOffOld;
            set => SetProperty(ref _IsEyeOnOffOld, value);
        }

        public bool IsEyeOnOffNew
        {
            get => _IsEyeOnOffNew;
            set => SetProperty(ref _IsEyeOnOffNew, value);
        }

        public bool IsEyeOnOffConf
        {
            get => _IsEyeOnOffConf;
            set => SetProperty(ref _IsEyeOnOffConf, value);
        }

        public bool IsPasswordOld
        {
            get => _IsPasswordOld;
            set => SetProperty(ref _IsPasswordOld, value);
        }

        public string EyeOnOffOld
        {
            get => _EyeOnOffOld;
            set => SetProperty(ref _EyeOnOffOld, value);
        }

        public DelegateCommand EyeCommandNew
        {
            get
            {
                return _EyeCommandNew ?? (_EyeCommandNew = new DelegateCommand(ExecuteEyeCommandNew));
            }
        }

        /// <summary>
        /// Same glyph-driven toggle as ExecuteEyeCommandOld, for the new-password entry.
        /// </summary>
        private void ExecuteEyeCommandNew()
        {
            if (EyeOnOffNew == "\uF209")
            {
                EyeOnOffNew = "\uF208";
                IsPasswordNew = false;
            }
            else
            {
                EyeOnOffNew = "\uF209";
                IsPasswordNew = true;
            }
        }

        public bool IsPasswordNew
        {
            get => _IsPasswordNew;
            set => SetProperty(ref _IsPasswordNew, value);
        }

        public string EyeOnOffNew
        {
            get => _EyeOnOffNew;
            set => SetProperty(ref _EyeOnOffNew, value);
        }

        public DelegateCommand EyeCommandConf
        {
            get
            {
                return _EyeCommandConf ?? (_EyeCommandConf = new DelegateCommand(ExecuteEyeCommandConf));
            }
        }

        /// <summary>
        /// Same glyph-driven toggle as ExecuteEyeCommandOld, for the confirm entry.
        /// </summary>
        private void ExecuteEyeCommandConf()
        {
            if (EyeOnOffConf == "\uF209")
            {
                EyeOnOffConf = "\uF208";
                IsPasswordConf = false;
            }
            else
            {
                EyeOnOffConf = "\uF209";
                IsPasswordConf = true;
            }
        }

        public bool IsPasswordConf
        {
            get => _IsPasswordConf;
            set => SetProperty(ref _IsPasswordConf, value);
        }


        public string EyeOnOffConf
        {
            get => _EyeOnOffConf;
            set => SetProperty(ref _EyeOnOffConf, value);
        }

        public double ProgressCount
        {
            get { return progressCount; }
            set { SetProperty(ref progressCount, value); }
        }


        /// <summary>
        /// Starts at 0 so the strength row is collapsed; the NewPassword getter sets it to 20 while
        /// a strength is shown and back to 0 when the text is blank.
        /// </summary>
        GridLength rowHeight = 0;

        public GridLength RowHeight
        {
            get { return rowHeight; }
            set { SetProperty(ref rowHeight, value); }
        }


        public string ValidationText
        {
            get { return validationText; }
            set { SetProperty(ref validationText, value); }
        }

        public Color ProgressColor
        {
            get { return progressColor; }
            set { SetProperty(ref progressColor, value); }
        }

        public bool IsValidationPassVisible
        {
            get { return isValidationPassVisible; }
            set { SetProperty(ref isValidationPassVisible, value); }
        }
        #endregion
        /// <summary>
        /// Save and Cancel use Xamarin.Forms Command, while the eye toggles use Prism
        /// DelegateCommand.
        /// </summary>
        public ChangePasswordViewModel(INavigationService navigationService)
           : base(navigationService)
        {
            _navigationService = navigationService;
            webServiceManager = new WebServiceManager();

            SaveCommand = new Command(SaveFunction);
            CancelCommand = new Command(CancelFunction);
        }

        #region  Valdition

        private string _OldPassword;

        private string _NewPassword;
        private string _ConfirmPassword;

        private bool _IsOldPasswordErrorVisible;
        private bool _IsPasswordErrorVisible;
        private bool _IsConfirmPasswordVisible;
        private string _OldPasswordErrorMessage;
        private string _PasswordErrorMessage;
        private string _ConfirmPasswordErrorMessage;
        /// <summary>
        /// Checks run on read. While the field is still null (nothing entered yet) no error is
        /// shown. Once the field has been set, whitespace-only text shows the required-field error
        /// and hides the eye toggle; any other text clears the error and shows the toggle.
        /// </summary>
        public string OldPassword
        {
            get
            {
                if (_OldPassword != null)
                {
                    if (string.IsNullOrEmpty(_OldPassword?.Trim()))
                    {
                        IsOldPasswordErrorVisible = true; OldPasswordErrorMessage = AppResources.PleaseEnterCurrentPassword; IsEyeOnOffOld = false;
                    }
                    else
                    {
                        IsOldPasswordErrorVisible = false; IsEyeOnOffOld = true;
                    }
                }
                return _OldPassword;
            }
            // SetProperty raises a change notification, and the getter's checks run when that
            // value is read back.
            set => SetProperty(ref _OldPassword, value);
        }

        public string NewPassword
        {
            get
            {
                // The blank test trims, but the regexes below test the untrimmed text, so
                // surrounding spaces count toward length.
                if (!string.IsNullOrEmpty(_NewPassword?.Trim()))
                {
                    IsEyeOnOffNew = true;
                    IsPasswordErrorVisible = false;
                    // Strong needs a lowercase letter, an uppercase letter, a digit, one of
                    // !@#$%^&* and at least 8 characters, e.g. "Abcdef1!". Medium needs any two of
                    // lowercase, uppercase and digit, plus at least 5 characters, e.g. "abc12".
                    // Lowercase-only "abcdefgh" is weak.
                    Regex StrongRegex = new Regex(@"^(?=.*[a-z])(?=.*[A-Z])(?=.*[0-9])(?=.*[!@#$%^&*])(?=.{8,})");
                    Regex MediumRegex = new Regex(@"^(((?=.*[a-z])(?=.*[A-Z]))|((?=.*[a-z])(?=.*[0-9]))|((?=.*[A-Z])(?=.*[0-9])))(?=.{5,})");

                    // Strong is tested first because every strong password also matches the medium
                    // pattern.
                    if (StrongRegex.IsMatch(_NewPassword))
                    {
                        ValidationText = AppResources.Strong;
                        IsValidationPassVisible = true;
                        ProgressColor = Color.Green;
                        ProgressCount = 1.0;
                        RowHeight = 20;
                       
                    }
                    else if (MediumRegex.IsMatch(_NewPassword))
                    {
                        ValidationText = AppResources.Medium;
                        IsValidationPassVisible = true;
                        ProgressColor = Color.Blue;
                        ProgressCount = 0.66;
                        RowHeight = 20;
                    }
                    else
                    {
                        ValidationText = AppResources.Weak;
                        IsValidationPassVisible = true;
                        ProgressColor = Color.Red;
                        ProgressCount = 0.33;
                        RowHeight = 20;
                    }
                }
                else
                {
                    // Blank text hides the strength row and the eye toggle, and clears any
                    // new-password error left by SaveFunction.
                    IsEyeOnOffNew = false; IsValidationPassVisible = false; IsPasswordErrorVisible = false; RowHeight = 0;
                }

                return _NewPassword;
            }
            set => SetProperty(ref _NewPassword, value);
        }

        /// <summary>
        /// The mismatch error appears only while both this field and NewPassword are non-blank. The
        /// comparison is exact and untrimmed, so "Abc" against "abc" shows PasswordDoNotMatch. If
        /// NewPassword is blank the error is cleared, but the eye flag is left as it was.
        /// </summary>
        public string ConfirmPassword
        {
            get
            {
                if (!string.IsNullOrEmpty(_ConfirmPassword?.Trim()))
                {
                    if (!string.IsNullOrEmpty(_ConfirmPassword?.Trim()))
                    {
                        if (!string.IsNullOrEmpty(_NewPassword?.Trim()))
                        {
                            IsEyeOnOffConf = true;
                            if (_ConfirmPassword != _NewPassword)
                            {
                                IsConfirmPasswordVisible = true; ConfirmPasswordErrorMessage = AppResources.PasswordDoNotMatch;
                            }
                            else
                            {
                                IsConfirmPasswordVisible = false;
                            }
                        }
                        else
                            IsConfirmPasswordVisible = false;
                    }
                }
                else
                {
                    IsEyeOnOffConf = false; IsConfirmPasswordVisible = false;
                }

                return _ConfirmPassword;
            }
            set => SetProperty(ref _ConfirmPassword, value);
        }

        public bool IsOldPasswordErrorVisible
        {
            get => _IsOldPasswordErrorVisible;
            set => SetProperty(ref _IsOldPasswordErrorVisible, value);
        }

        /// <summary>
        /// Only SaveFunction sets it true; every read of NewPassword sets it back to false.
        /// </summary>
        public bool IsPasswordErrorVisible
        {
            get => _IsPasswordErrorVisible;
            set => SetProperty(ref _IsPasswordErrorVisible, value);
        }

        public bool IsConfirmPasswordVisible
        {
            get => _IsConfirmPasswordVisible;
            set => SetProperty(ref _IsConfirmPasswordVisible, value);
        }

        public string OldPasswordErrorMessage
        {
            get => _OldPasswordErrorMessage;
            set => SetProperty(ref _OldPasswordErrorMessage, value);
        }

        public string PasswordErrorMessage
        {
            get => _PasswordErrorMessage;
            set => SetProperty(ref _PasswordErrorMessage, value);
        }

        public string ConfirmPasswordErrorMessage
        {
            get => _ConfirmPasswordErrorMessage;
            set => SetProperty(ref _ConfirmPasswordErrorMessage, value);
        }
        #endregion


        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so only one error shows at a
        /// time: current password missing, new blank, confirm missing, mismatch, new under 6
        /// characters. Example: new and confirm both "abcde" pass the match check and then fail
        /// with 5 &lt; 6. The old and confirm checks use IsNullOrEmpty, while the new check uses
        /// IsNullOrWhiteSpace.
        /// </summary>
        async void SaveFunction()
        {
            if (string.IsNullOrEmpty(OldPassword))
            {
                IsOldPasswordErrorVisible = true;
                OldPasswordErrorMessage = AppResources.PleaseEnterCurrentPassword;
                return;
            }
            if (String.IsNullOrWhiteSpace(NewPassword))
            {
                IsPasswordErrorVisible = true;
                PasswordErrorMessage = AppResources.PleaseEnterNewPassword;
                return;
            }
            if (string.IsNullOrEmpty(ConfirmPassword))
            {
                IsConfirmPasswordVisible = true;
                ConfirmPasswordErrorMessage = AppResources.PleaseEnterNewPasswordAgain;
                return;
            }
            if (!NewPassword.Equals(ConfirmPassword))
            {
                IsConfirmPasswordVisible = true;
                ConfirmPasswordErrorMessage = AppResources.PasswordDoNotMatch;
                return;
            }
            if (NewPassword.Length < 6)
            {
                PasswordErrorMessage = AppResources.PasswordMust6Character;
                IsPasswordErrorVisible = true;
                return;
            }
            if (ConfirmPassword.Length < 6)
            {
                ConfirmPasswordErrorMessage = AppResources.PasswordMust6Character;
                IsConfirmPasswordVisible = true;
                return;
            }

            // A weak password stops the save here without any message; e.g. "abcdefg" passes the
            // length check but has only one character class, so the colour is red.
            if (progressColor == Color.Red)
            {
                return;
            }
            // User name and ID come from Preferences, with "" and 0 as the defaults when nothing
            // is stored.
            ChangePass _changePass = new ChangePass
            {
                UserName = Preferences.Get("Username", ""),
                NewPassword = NewPassword,
                User_Idx = Preferences.Get("UserID", 0),
                OldPassword = OldPassword
            };
            // IsBusy and LoadingText come from the base class and cover the web call.
            IsBusy = true;
            LoadingText = AppResources.Pleasewait;
            var webServiceResult = await webServiceManager.UpdateUserPassword(_changePass);
            IsBusy = false;
            // An ErrorCode of 0 is treated as success; anything else shows the server's
            // ErrorMessage.
            if (webServiceResult.ErrorCode == 0)
            {
                // Keeps the stored password in step with the new one under the "Password" key.
                await SecureStorage.SetAsync("Password", NewPassword);
                // Going back is not done here; it is handed to the popup as its delegate.
                await PopupNavigation.Instance.PushAsync(new GlobalPopUpAndLoading.AlertPop_Up(AppResources.Success, AppResources.PasswordChanged, async delegate ()
                {
                   await  _navigationService.GoBackAsync();
                }));
            }
            else
            {
                // A null callback is passed, so after a failure the page and its entries stay as
                // they are.
                await PopupNavigation.Instance.PushAsync(new GlobalPopUpAndLoading.AlertPop_Up(AppResources.Failed, webServiceResult.ErrorMessage, null));
            }

        }

        async void CancelFunction()
        {
            await _navigationService.GoBackAsync();
        }
        /// <summary>
        /// Reads no navigation parameters.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {

        }

    }
}
