/*
 * Backs the screen that completes a sign-up. The user's details arrive as a navigation parameter,
 * the country list loads from the web service when the view model is built, and SaveFunction sends
 * the profile before moving on to the first-time password change page. Most field getters check
 * the value when read and set an Is* error flag (true means show the error). SaveFunction reads
 * those getters, so the flags are current when it tests them. A country is picked through
 * CountryCommand's popup, whose callback fills Country and CountryID and clears IsCountry. Nothing
 * is sent while offline.
 */
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using rentaLix.Model;
using rentaLix.Popup;
using rentaLix.ServiceConfiguration;
using rentaLix.AppResource;
using Xamarin.Forms;

namespace rentaLix.ViewModels
{
    /// <summary>
    /// The *Message properties supply the error texts; some come from AppResources and some are
    /// fixed English strings.
    /// </summary>
    public class CompleteRegistrationViewModel : ViewModelBase
    {
        readonly INavigationService _navigationService;
        readonly WebServiceManager webServiceManager;
        public ICommand CancelCommand { get; set; }
        public ICommand SaveCommand { get; set; }

        #region properties
        private string _EmailMessage = AppResources.PleaseEnterEmail;
        private string _CounrtyMessage = "Please select country";
        private string _PostalCodeMessage = "Please enter postal code.";
        private bool isLabelCountry = true;
        /// <summary>
        /// GetCountry is async void, so the constructor returns before the list arrives; until then
        /// CountryList is null and CountryCommand does nothing.
        /// </summary>
        public CompleteRegistrationViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
            webServiceManager = new WebServiceManager();
           
            // Goes back without saving; the returned task is not awaited.
            CancelCommand = new Command(() =>
            {
                _navigationService.GoBackAsync();
            });
            SaveCommand = new Command(SaveFunction);
            GetCountry();
        }
        private bool _IsPhone;
        public bool IsPhone
        {
            get => _IsPhone;
            set => SetProperty(ref _IsPhone, value);
        }
        private int _UserID;

        public int UserID
        {
            get => _UserID;
            set => SetProperty(ref _UserID, value);
        }
        public string EmailMessage
        {
            get { return _EmailMessage; }
            set { SetProperty(ref _EmailMessage, value); }
        }

        private bool _IsEmailError;
        public bool IsEmailErrorVisible
        {
            get => _IsEmailError;
            set => SetProperty(ref _IsEmailError, value);
        }
        private string _Email;

        public string Email
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_Email) || string.IsNullOrEmpty(_Email))
                {
                    IsEmailErrorVisible = false;
                }
                else if (Regex.IsMatch(_Email, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase))
                {
                    IsEmailErrorVisible = false;
                }
                else
                {
                    IsEmailErrorVisible = true; EmailMessage = AppResources.PleaseenteryourvalidEmail;
                }
                return _Email;
            }
            set => SetProperty(ref _Email, value);
        }

        private string _FullName;
        private bool _IsFullName;
        private string _FullNameMessage = "Please enter first name.";
        /// <summary>
        /// An empty name sets the error. Whitespace-only text passes here, but SaveFunction's
        /// trimmed check flags it.
        /// </summary>
        public string FullName
        {
            get
            {
                if (string.IsNullOrEmpty(_FullName))
                {
                    IsFullName = true;
                }
                else if (_FullName.Length >= 1)
                {
                    IsFullName = false;
                }
                else
                {
                    IsFullName = true;
                }

                return _FullName;
            }
            set => SetProperty(ref _FullName, value);
        }
        private string _Mobile;
        /// <summary>
        /// Fewer than 10 characters sets IsPhone: "12345" shows it and "0123456789" clears it. Only
        /// length is checked, not the characters.
        /// </summary>
        public string Mobile
        {
            get
            {
                if (string.IsNullOrEmpty(_Mobile))
                {
                    IsPhone = true;
                }
                else if (_Mobile.Length < 10)
                {
                    IsPhone = true;
                }
                else
                {
                    IsPhone = false;
                }
                return _Mobile;
            }
            set => SetProperty(ref _Mobile, value);
        }
        private string _Address;

        public string Address
        {
            get => _Address;
            set => SetProperty(ref _Address, value);
        }

        private string _PostalCode;
        /// <summary>
        /// Same rule as FullName: empty shows the error, and whitespace-only passes here until
        /// SaveFunction trims it.
        /// </summary>
        public string PostalCode
        {
            get
            {
                if (string.IsNullOrEmpty(_PostalCode))
                {
                    IsPostalCodeErrorVisible = true;
                }
                else if (_PostalCode.Length >= 1)
                {
                    IsPostalCodeErrorVisible = false;
                }
                else
                {
                    IsPostalCodeErrorVisible = true;
                }

                return _PostalCode;
            }
            set => SetProperty(ref _PostalCode, value);
        }
        private int _CountryID;
        public int CountryID
        {
            get => _CountryID;
            set => SetProperty(ref _CountryID, value);
        }

        public string CountryMessage
        {
            get { return _CounrtyMessage; }
            set { SetProperty(ref _CounrtyMessage, value); }
        }
        private string _DOB;

        /// <summary>
        /// The date is kept as a string and its format is not checked. Null means untouched and
        /// shows no error; whitespace-only text sets IsDOB.
        /// </summary>
        public string DOB
        {
            get
            {
                if (_DOB != null)
                {
                    IsDOB = string.IsNullOrEmpty(_DOB.Trim());
                }
                return _DOB;
            }
            set => SetProperty(ref _DOB, value);
        }
        private bool _IsDOB;
        private string _DOBMessage = "Date is incorrect.";

        public bool IsDOB
        {
            get => _IsDOB;
            set => SetProperty(ref _IsDOB, value);
        }

        private byte _Gender;
        public byte Gender
        {
            get => _Gender;
            set => SetProperty(ref _Gender, value);
        }
        public bool IsFullName
        {
            get => _IsFullName; set => SetProperty(ref _IsFullName, value);
        }

        private bool _IsPostalCodeError;
        public bool IsPostalCodeErrorVisible
        {
            get => _IsPostalCodeError;
            set => SetProperty(ref _IsPostalCodeError, value);
        }
       
        private bool _IsCountry;
        
        public bool IsCountry
        {
            get => _IsCountry;
            set => SetProperty(ref _IsCountry, value);
        }

        public string PostalCodeMessage
        {
            get { return _PostalCodeMessage; }
            set { SetProperty(ref _PostalCodeMessage, value); }
        }
        /// <summary>
        /// Each required-field check can only set a flag to true, but reading the getter first
        /// re-evaluates it, which may clear the flag. The save goes ahead only if all five flags
        /// tested afterwards are false.
        /// </summary>
        async void SaveFunction()
        {
            if (Constants.Internet)
            {
                if (string.IsNullOrEmpty(FullName?.Trim()))
                {
                    IsFullName = true;
                }
                if (string.IsNullOrEmpty(Mobile?.Trim()))
                {
                    IsPhone = true;
                }
                if (string.IsNullOrEmpty(Email?.Trim()))
                {
                    IsEmailErrorVisible = true;
                }
                if (string.IsNullOrEmpty(DOB?.Trim()))
                {
                    IsDOB = true;
                }
                if (string.IsNullOrEmpty(PostalCode?.Trim()))
                {
                    IsPostalCodeErrorVisible = true;
                }
                
                // A CountryID of 0 means no country has been picked; AssignVal is what sets it.
                if (CountryID == 0)
                {
                    IsCountry = true;
                }
                // If any flag is set, the method returns without a message, and the flagged fields
                // show their errors.
                if (IsFullName == false && IsEmailErrorVisible == false && IsDOB == false && IsPostalCodeErrorVisible == false && IsCountry == false)
                {
                    IsBusy = true;
                    // UserID comes from Initialize; Address is optional and sent as entered.
                    SetUpAccountModel _User = new SetUpAccountModel
                    {
                        UserID = UserID,
                        FullName = FullName,
                        Email = Email,
                        MobileNumber = Mobile,
                        strDOB = DOB,
                        Address =Address,
                        PostCode = PostalCode,
                        CountryId =CountryID,
                       
                    };
                    var webServicesResult = await webServiceManager.TagOwnerSignUpCompleteAsync(_User);
                    IsBusy = false;
                    if (webServicesResult.ErrorCode == 0)
                    {
                        await PopupNavigation.Instance.PushAsync(new GlobalPopUpAndLoading.AlertPop_Up(AppResources.Thankyou, "Your signup completed. Please change your password now", null));
                        // Passes _UserName, which Initialize filled, to the password change page.
                        await _navigationService.NavigateAsync(nameof(Views.FirstTimeChangePassword), new NavigationParameters
            {
                            {"UserName", _UserName}
            });

                    }
                    else
                    {
                        // The server's ErrorMessage is shown, and the entries stay filled for
                        // another try.
                        await PopupNavigation.Instance.PushAsync(new GlobalPopUpAndLoading.AlertPop_Up(AppResources.Alert, webServicesResult.ErrorMessage, null));
                    }
                }
            }
            else
            {
                await PopupNavigation.Instance.PushAsync(new GlobalPopUpAndLoading.AlertPop_Up(AppResources.No_Internet, AppResources.Checkyourinternetconnection, null));
            }
        }
       

        #endregion
        /// <summary>
        /// When any parameter is passed, "UserData" is expected to hold a clsAccessToken whose
        /// values fill the form. Address, postal code and country are left for the user to enter.
        /// The DOB, email and postal-code error flags are then reset so the form opens without
        /// errors.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            if (parameters.Count != 0)
            {
                var _Result = parameters["UserData"] as clsAccessToken;
                UserID = _Result.User_Idx; UserName = _Result.UserName;
                FullName = _Result.FullName;
                DOB = _Result.strDOB;
                IsDOB = false;
                Mobile = _Result.ContactNo; Email = _Result.Email;
                IsEmailErrorVisible = false;
                IsPostalCodeErrorVisible = false;
            }
        }
        private string _UserName;

        /// <summary>
        /// Only used to carry the sign-in name on to the password change page.
        /// </summary>
        public string UserName
        {
            get { return _UserName; }
            set { SetProperty(ref _UserName, value); }
        }
        public bool IsLabelCountry
        {
            get { return isLabelCountry; }
            set { SetProperty(ref isLabelCountry, value); }
        }
        /// <summary>
        /// Stays null until GetCountry gets a successful result.
        /// </summary>
        private ObservableCollection<ItemModel> countryList;
        public ObservableCollection<ItemModel> CountryList
        {
            get { return countryList; }
            set { SetProperty(ref countryList, value); }
        }
        
        private bool _IsEntryCountry;
        public bool IsEntryCountry
        {
            get => _IsEntryCountry;
            set => SetProperty(ref _IsEntryCountry, value);
        }

        public string FullNameMessage
        {
            get { return _FullNameMessage; }
            set { SetProperty(ref _FullNameMessage, value); }
        }

        public string DOBMessage
        {
            get { return _DOBMessage; }
            set { SetProperty(ref _DOBMessage, value); }
        }
        private string _Country;

        public string Country
        {
            get => _Country;
            set => SetProperty(ref _Country, value);
        }
        
        /// <summary>
        /// A failed call shows its error and leaves CountryList unchanged.
        /// </summary>
        async void GetCountry()
        {
            // IsBusy is cleared on the result path and on the exception path, so the loading
            // indicator does not stay on.
            try
            {
                IsBusy = true;
                var webServiceResult = await webServiceManager.GetCountry();
                IsBusy = false;
                if (webServiceResult.ErrorCode == 0)
                    CountryList = webServiceResult.Data;
                else
                    await PopupNavigation.Instance.PushAsync(new GlobalPopUpAndLoading.AlertPop_Up(AppResources.Alert, webServiceResult.ErrorMessage, null));
            }
            catch (Exception)
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// A new command is built on each read. It opens CountryPopUp with a List built from
        /// CountryList, and passes AssignVal as the selection callback.
        /// </summary>
        public DelegateCommand CountryCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    if (CountryList != null)
                        await PopupNavigation.Instance.PushAsync(new CountryPopUp(CountryList.ToList(), AssignVal));
                });
                // Convert.ToInt32 turns the chosen item's Value into CountryID. Clearing IsCountry
                // lets the next save pass the country check.
                void AssignVal(ItemModel x)
                {
                    IsCountry = false;
                    Country = x.Text;
                    CountryID = Convert.ToInt32(x.Value);
                }
            }
        }

        

    }

}
