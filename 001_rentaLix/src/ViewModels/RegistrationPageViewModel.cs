/*
 * Backs a sign-up form: the text-field properties check their own values whenever they are read,
 * and set matching Is* flags (true means invalid) and message strings that the form can show.
 * Navigation parameters supply the serial number, product code and access key. SaveFunction reads
 * every field so that all the checks run, and stops if any flag is set. Otherwise it sends a
 * SignUpModel through WebServiceManager, shows the result in a popup and, on success, opens
 * LoginPage.
 */
using System.Windows.Input;
using Prism.Navigation;
using rentaLix.AppResource;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.Helpers;
using rentaLix.Model;
using rentaLix.ServiceConfiguration;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Essentials;
using System;

namespace rentaLix.ViewModels
{
    public class RegistrationPageViewModel : ViewModelBase
    {
        readonly INavigationService _navigationService;
        readonly WebServiceManager webServiceManager;
        /// <summary>
        /// Capitalises only the first character and leaves the rest alone, so "ann lee" becomes
        /// "Ann lee". A one-character string is upper-cased, null stays null, and "" returns "".
        /// </summary>
        public string ToTitleCase(string str)
        {
            return str == null ? null :
                    str.Length > 1 ?
                        char.ToUpper(str[0]) + str.Substring(1) :
                        str.ToUpper();
        }
        public ICommand CancelCommand { get; set; }
        public ICommand SaveCommand { get; set; }


        private string _FullName;
        private bool _IsFullName;


        private string _Email;
        private bool _IsEmail;
        private string _ConfirmEmail;
        private bool _IsConfirmEmail;
        private string _DOB;
        private bool _IsDOB;
        private string _FullNameMessage = AppResources.PleaseenteryourFullName;
        private string _EmailMessage = AppResources.PleaseEnterEmail;
        private string _ConfirmEmailMessage = AppResources.PleaseenteryourConfirmEmail;
        private string _DOBMessage = AppResources.PleaseselectyourDOB;
        /// <summary>
        /// Cancel goes back without awaiting the navigation task. Save runs the async SaveFunction.
        /// </summary>
        public RegistrationPageViewModel(INavigationService navigationService)
                : base(navigationService)
        {
            _navigationService = navigationService;
            webServiceManager = new WebServiceManager();
            CancelCommand = new Command(() =>
            {
                _navigationService.GoBackAsync();
            });

            SaveCommand = new Command(SaveFunction);
        }
        #region ----------------------- Props -----------------------
        public string FullName
        {
            // Each read of FullName checks it again: whitespace-only text sets IsFullName to true.
            // A null backing value leaves the flag as it was. The caller gets the capitalised
            // form, not the stored text.
            get
            {
                if (_FullName != null)
                    IsFullName = (string.IsNullOrEmpty(_FullName.Trim())) ? true : false;
                return ToTitleCase(_FullName);

             
            }
            set { SetProperty(ref _FullName, value); }
        }

        public bool IsFullName
        {
            get { return _IsFullName; }
            set { SetProperty(ref _IsFullName, value); }
        }

        public string FullNameMessage
        {
            get { return _FullNameMessage; }
            set { SetProperty(ref _FullNameMessage, value); }
        }

        public string Email
        {
            // Reading Email checks the email field and also the confirmation against it, so either
            // read can change both flags and both messages.
            get
            {
                if (_Email != null)
                {

                    // Blank input gets the "enter email" message. Input that fails the
                    // case-insensitive address pattern gets the "valid email" message. A match
                    // clears the flag but leaves the last message in place.
                    if (string.IsNullOrWhiteSpace(_Email) || string.IsNullOrEmpty(_Email))
                    {
                        IsEmail = true;
                        EmailMessage = AppResources.PleaseEnterEmail;
                    }
                    else if (System.Text.RegularExpressions.Regex.IsMatch(_Email, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                    {
                        IsEmail = false;
                    }
                    else
                    {

                        IsEmail = true;
                        EmailMessage = AppResources.PleaseenteryourvalidEmail;
                    }
                }
                if (_ConfirmEmail != null)
                {
                    if (_Email == _ConfirmEmail)
                    {
                        IsConfirmEmail = false;
                    }
                    else
                    {
                        IsConfirmEmail = true;
                        ConfirmEmailMessage = AppResources.EmailandConfirmEmaildonotmatch;
                    }
                }
                return _Email;
            }
            set { SetProperty(ref _Email, value); }
        }

        public bool IsEmail
        {
            get { return _IsEmail; }
            set { SetProperty(ref _IsEmail, value); }
        }

        public string EmailMessage
        {
            get { return _EmailMessage; }
            set
            {

                SetProperty(ref _EmailMessage, value);
            }
        }

        public string ConfirmEmail
        {
            get
            {
                // A blank confirmation gets the "enter confirm email" message. A non-blank one is
                // checked against Email with the same exact comparison as the Email getter. While
                // the field is null, no flag changes.
                if (_ConfirmEmail != null)
                {
                    if (!string.IsNullOrEmpty(_ConfirmEmail?.Trim()))
                    {
                        if (!string.IsNullOrEmpty(_ConfirmEmail?.Trim()) || !string.IsNullOrEmpty(_Email?.Trim()))
                        {
                            if (_ConfirmEmail != _Email)
                            {
                                IsConfirmEmail = true;
                                ConfirmEmailMessage = AppResources.EmailandConfirmEmaildonotmatch;
                            }
                            else
                            {
                                IsConfirmEmail = false;

                            }
                        }
                    }
                    else
                    {
                        IsConfirmEmail = true;
                        ConfirmEmailMessage = AppResources.PleaseenteryourConfirmEmail;
                    }
                }
                return _ConfirmEmail;
            }
            set { SetProperty(ref _ConfirmEmail, value); }
        }

        public bool IsConfirmEmail
        {
            get { return _IsConfirmEmail; }
            set { SetProperty(ref _IsConfirmEmail, value); }
        }

        public string ConfirmEmailMessage
        {
            get { return _ConfirmEmailMessage; }
            set { SetProperty(ref _ConfirmEmailMessage, value); }
        }

        public string DOB
        {
            get { return _DOB; }
            set { SetProperty(ref _DOB, value); }
        }

        public bool IsDOB
        {
            get { return _IsDOB; }
            set { SetProperty(ref _IsDOB, value); }
        }

        public string DOBMessage
        {
            get { return _DOBMessage; }
            set { SetProperty(ref _DOBMessage, value); }
        }

        public string SerialNumber { get; set; }

        public string ProductCode { get; set; }

        public string Accesskey { get; set; }
        #endregion

        #region ---------------------- Overrides ----------------------
        /// <summary>
        /// The three values are read only when some parameter was passed. The "as" cast gives null
        /// for any value that is not a string.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            if (parameters.Count != 0)
            {
                SerialNumber = parameters["SerialNumber"] as string;
                ProductCode = parameters["ProductCode"] as string;
                Accesskey = parameters["Accesskey"] as string;
            }
        }
        #endregion
        /// <summary>
        /// Runs only when Constants.Internet is true. Otherwise it shows the no-internet popup and
        /// sends nothing.
        /// </summary>
        private async void SaveFunction()
        {
            if (Constants.Internet)
            {

                // Reading each property runs its getter check first. These lines then also flag
                // fields that are null or blank, which covers fields the user never touched.
                if (string.IsNullOrEmpty(FullName?.Trim()))
                    IsFullName = true;
                
                if (string.IsNullOrEmpty(Email?.Trim()))
                    IsEmail = true;
                if (string.IsNullOrEmpty(ConfirmEmail?.Trim()))
                    IsConfirmEmail = true;
               
                if (string.IsNullOrEmpty(DOB?.Trim()))
                    IsDOB = true;
          
                // DOB has no getter check, so this null or blank test sets the only value IsDOB
                // takes in this class. If any flag is set, nothing is sent and no popup appears.
                if (IsDOB)
                    return;
                else if (!IsFullName && !IsEmail && !IsConfirmEmail && !IsDOB)
                {
                    IsBusy = true;
                    // The model takes values from the getters, so FullName is sent capitalised and
                    // Email is checked once more as it is read.
                    var model = new SignUpModel
                    {
                        AccessCode = Accesskey,
                        Email = Email,
                        FullName = FullName,
                        strDOB = DOB,
                        model_no = ProductCode,
                        serial_no = SerialNumber
                    };

                    WebServiceResult<AccountModel> response = await webServiceManager.SignUpForAppAsync(model);
                    IsBusy = false;
                    // ErrorCode 0 means success: the thank-you popup is awaited before navigating
                    // to LoginPage. Any other code shows the server's ErrorMessage.
                    if (response.ErrorCode == 0)
                    {
                        await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Thankyou, AppResources.wesentyoanemail), true);
                        await _navigationService.NavigateAsync("LoginPage");
                    }
                    else
                    {
                        await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, response.ErrorMessage), true);
                    }
                }
            }
            else
            {
                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.No_Internet, AppResources.Checkyourinternetconnection), true);
            }
        }
    }
}
