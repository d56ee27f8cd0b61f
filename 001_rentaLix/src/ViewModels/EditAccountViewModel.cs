/*
 * Backs the edit-profile form: it loads the country list, fills the fields from a UserDetailsModel
 * passed in the "EditModel" navigation parameter, and sends the edited profile back to the web
 * service. The PostCode and Email getters validate the text each time they are read and set the
 * IsPostCode/IsEmail flags, where true means invalid, along with their messages. CountryCommand
 * opens a country picker, fetching the list first if it is not loaded yet. UpdateCommand checks
 * the required fields and formats, maps the chosen country name to its id, saves the profile and,
 * on success, returns to the home page under the dashboard.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Rg.Plugins.Popup.Services;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using rentaLix.AppResource;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.Model;
using rentaLix.Popup;
using rentaLix.ServiceConfiguration;
using Xamarin.Essentials;

namespace rentaLix.ViewModels
{
    public class EditAccountViewModel : ViewModelBase
    {
        WebServiceManager webServiceManager;
        INavigationService _navigationService;
        /// <summary>
        /// The country list is requested right away without waiting, so CountryList may still be
        /// null when the page first appears.
        /// </summary>
        public EditAccountViewModel(INavigationService navigationService)
          : base(navigationService)
        {
            userDetails = new UserDetailsModel();
            webServiceManager = new WebServiceManager();
            _navigationService = navigationService;
            GetCountry();
        }

        /// <summary>
        /// Upper-cases only the first character and leaves the rest unchanged: "john smith" becomes
        /// "John smith". A one-character string is fully upper-cased, an empty string stays empty,
        /// and null stays null.
        /// </summary>
        public string ToTitleCase(string str)
        {
            if (str == null)
            {
                return null;
            }
            else if (str.Length > 1)
            {
                return char.ToUpper(str[0]) + str.Substring(1);
            }
            return str.ToUpper();
        }


        /// <summary>
        /// EditAccountVM
        /// </summary>
        string name, lname, address1, address2, country, postcode;
        bool _IsEmail, _IsPostCode;
        string _EmailMessage = AppResources.PleaseEnterEmail;
        string _PostCodeMessage = AppResources.PleasevalidPostcode;
        string _Email;
        /// <summary>
        /// The getter returns title-cased text while the backing field keeps exactly what was
        /// entered; Address1, Address2 and LName work the same way.
        /// </summary>
        public string FName
        {
            get
            {
                return ToTitleCase(name);
            }
            set
            {
                SetProperty(ref name, value);
            }
        }
        public string LName
        {
            get
            {
                return ToTitleCase(lname);
            }
            set
            {
                SetProperty(ref lname, value);
            }
        }
        public string Address1
        {
            get
            {
                return ToTitleCase(address1);
            }
            set
            {
                SetProperty(ref address1, value);
            }
        }
        public string Address2
        {
            get
            {
                return ToTitleCase(address2);
            }
            set
            {
                SetProperty(ref address2, value);
            }
        }
        public string Country
        {
            get
            {
                return country;
            }
            set
            {
                SetProperty(ref country, value);
            }
        }
        /// <summary>
        /// Reading this property runs validation as a side effect, so bound views and UpdateCommand
        /// refresh IsPostCode whenever they read it.
        /// </summary>
        public string PostCode
        {
            get
            {
                if (postcode != null)
                {
                    // Blank text clears the invalid flag here; UpdateCommand rejects empty
                    // postcodes separately through its required-field check.
                    if (String.IsNullOrWhiteSpace(postcode) || string.IsNullOrEmpty(postcode))
                    {
                        IsPostCode = false;
                        PostCodeMessage = AppResources.PleasevalidPostcode;
                    }
                    else
                    {
                        // Allows only letters, digits, spaces and apostrophes: "SW1A 1AA" passes
                        // and clears the flag, while "AB-1" sets it.
                        if (Regex.IsMatch(postcode, "^[' '0-9a-zA-Z]+$"))
                        {
                            IsPostCode = false;
                        }
                        else
                        {
                            IsPostCode = true;
                            PostCodeMessage = AppResources.PleasevalidPostcode;
                        }
                    }
                }
                return postcode;
            }
            set
            {
                SetProperty(ref postcode, value);
            }
        }
        public bool IsEmail
        {
            get { return _IsEmail; }
            set { SetProperty(ref _IsEmail, value); }
        }
        public bool IsPostCode
        {
            get { return _IsPostCode; }
            set { SetProperty(ref _IsPostCode, value); }
        }
        public string EmailMessage
        {
            get { return _EmailMessage; }
            set { SetProperty(ref _EmailMessage, value); }
        }
        public string PostCodeMessage
        {
            get { return _PostCodeMessage; }
            set { SetProperty(ref _PostCodeMessage, value); }
        }
        /// <summary>
        /// Validation runs on each read, like PostCode; IsEmail true means the text failed the
        /// pattern.
        /// </summary>
        public string Email
        {
            get
            {
                if (_Email != null)
                {
                    if (String.IsNullOrWhiteSpace(_Email) || string.IsNullOrEmpty(_Email))
                    {
                        IsEmail = false;
                        EmailMessage = AppResources.PleaseEnterEmail;
                    }
                    else
                    {
                        if (Regex.IsMatch(_Email, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase))
                        {
                            IsEmail = false;
                        }
                        else
                        {
                            IsEmail = true;
                            EmailMessage = AppResources.PleaseenteryourvalidEmail;
                        }
                    }
                }
                return _Email;
            }
            set
            {
                SetProperty(ref _Email, value);
            }
        }
        string mobile1, mobile2;
        public string MobileNo1
        {
            get
            {
                return mobile1;
            }
            set
            {
                SetProperty(ref mobile1, value);
            }
        }
        public string MobileNo2
        {
            get
            {
                return mobile2;
            }
            set
            {
                SetProperty(ref mobile2, value);
            }
        }
        bool _IsEmergencyNumber, _IsEmergencyNumber2;
        public bool IsEmergencyNumber
        {
            get
            {
                return _IsEmergencyNumber;
            }
            set
            {
                SetProperty(ref _IsEmergencyNumber, value);
            }
        }
        public bool IsEmergencyNumber2
        {
            get
            {
                return _IsEmergencyNumber2;
            }
            set
            {
                SetProperty(ref _IsEmergencyNumber2, value);
            }
        }

        string watchOrganizer;
        public string WatchOrganizer
        {
            get
            {
                return watchOrganizer;
            }
            set
            {
                SetProperty(ref watchOrganizer, value);
            }
        }
        bool _IsGenderM, _IsGenderF;
        public bool IsGenderM
        {
            get
            {
                return _IsGenderM;
            }
            set
            {
                SetProperty(ref _IsGenderM, value);
            }
        }
        public bool IsGenderF
        {
            get
            {
                return _IsGenderF;
            }
            set
            {
                SetProperty(ref _IsGenderF, value);
            }
        }

        /// <summary>
        /// On failure only IsBusy is reset, and CountryList stays null; CountryCommand then tries
        /// the fetch again, and UpdateCommand stops without saving.
        /// </summary>
        async void GetCountry()
        {
            try
            {
                IsBusy = true;
                var respons = await webServiceManager.GetCountry();
                IsBusy = false;
                CountryList = respons.Data;
            }
            catch (Exception e)
            {
                IsBusy = false;
            }
        }

        ObservableCollection<ItemModel> countryList;
        UserDetailsModel userDetails;

        public ObservableCollection<ItemModel> CountryList
        {
            get
            {
                return countryList;
            }
            set
            {
                SetProperty(ref countryList, value);
            }
        }

        /// <summary>
        /// The passed model replaces the constructor's empty one, so UpdateCommand edits that same
        /// object, and any fields this form does not touch keep their incoming values.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            if (parameters.Count != 0)
            {
                IsBusy = true;
                userDetails = parameters["EditModel"] as UserDetailsModel;
                FName = userDetails.FName;
                LName = userDetails.LName;
                Address1 = userDetails.AddressLine1;
                Address2 = userDetails.AddressLine2;
                PostCode = userDetails.ZipCode;
                Country = userDetails.Country;
                Email = userDetails.Email;
                MobileNo1 = userDetails.Mobile1;
                MobileNo2 = userDetails.Mobile2;
                // Only "Male" or "male" selects male; any other value, including null, selects
                // female.
                if (userDetails.Sex == "Male" || userDetails.Sex == "male")
                {
                    IsGenderM = true;
                }
                else
                {
                    IsGenderF = true;
                }
                IsBusy = false;
            }
        }

        /// <summary>
        /// A new command is created each time the property is read.
        /// </summary>
        public DelegateCommand CountryCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    try
                    {

                        if (CountryList == null)
                        {
                            IsBusy = true;
                            var respons = await webServiceManager.GetCountry();
                            IsBusy = false;
                            CountryList = respons.Data;
                            if (CountryList != null)
                            {
                                // The picker callback stores the chosen item's Text, which
                                // UpdateCommand later matches back to an id.
                                await PopupNavigation.Instance.PushAsync(new CountryPopUp(CountryList.ToList(), x =>
                                {
                                    Country = x.Text;
                                }));
                            }
                            else
                            {
                                // Shown when the retry still returns no list, using the service's
                                // error text.
                                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, respons.ErrorMessage));
                            }
                        }
                        else
                        {
                            await PopupNavigation.Instance.PushAsync(new CountryPopUp(CountryList.ToList(), x =>
                            {
                                Country = x.Text;
                            }));
                        }
                    }
                    catch (Exception e)
                    {
                        IsBusy = false;
                    }
                });
            }
        }

        /// <summary>
        /// Each nested check requires a non-blank value; if any of FName, LName, MobileNo1,
        /// PostCode, Country or Email is empty after trimming, control falls through to the "fill
        /// all details" alert at the end.
        /// </summary>
        public DelegateCommand UpdateCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    if (!string.IsNullOrEmpty(FName?.Trim()))
                    {
                        if (!string.IsNullOrEmpty(LName?.Trim()))
                        {
                            if (!string.IsNullOrEmpty(MobileNo1?.Trim()))
                            {
                                // Reading PostCode and Email here also re-runs their getter
                                // validation, so IsPostCode and IsEmail reflect the current text
                                // before they are tested below.
                                if (!string.IsNullOrEmpty(PostCode?.Trim()))
                                {
                                    if (!string.IsNullOrEmpty(Country?.Trim()))
                                    {
                                        if (!string.IsNullOrEmpty(Email?.Trim()))
                                        {
                                            if (!string.IsNullOrEmpty(MobileNo1))
                                            {
                                                // The mobile number must start with "0" or "+" and
                                                // be 11 to 14 characters long: "07123456789" (11
                                                // characters) passes, and "+4471234" (8 characters)
                                                // is rejected.
                                                if (!(mobile1.StartsWith("0") || mobile1.StartsWith("+")) || mobile1.Length < 11 || mobile1.Length > 14)
                                                {
                                                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, AppResources.MobileNo + " " + AppResources.between11to14));
                                                    return;
                                                }
                                            }

                                            if (!Regex.IsMatch(Email, @"^([a-zA-Z0-9_\-\.]+)@([a-zA-Z0-9_\-\.]+)\.([a-zA-Z]{2,5})$"))
                                            {
                                                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, AppResources.PleaseEnterEmail));
                                                return;
                                            }
                                            if (IsPostCode)
                                            {
                                                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, AppResources.PleasevalidPostcode));
                                                return;
                                            }
                                            else if (IsEmail)
                                            {
                                                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, AppResources.PleaseenteryourvalidEmail));
                                                return;
                                            }

                                            // Without a loaded country list the name cannot be
                                            // turned into an id, so the command returns without
                                            // any message.
                                            if (CountryList == null)
                                            {
                                                return;
                                            }
                                            if (IsGenderM)
                                            {
                                                userDetails.Sex = "Male";
                                            }
                                            else
                                            {
                                                userDetails.Sex = "Female";
                                            }

                                            IsBusy = true;
                                            try
                                            {
                                                // FName and the address values go through their
                                                // title-casing getters, while lname is copied from
                                                // the raw backing field.
                                                userDetails.FName = FName;
                                                userDetails.LName = lname;
                                                userDetails.Email = Email;
                                                // Looks up the list item whose Text equals the
                                                // chosen Country and converts its Value to an int;
                                                // if nothing matches, the null result throws, and
                                                // the catch below shows the exception message.
                                                userDetails.CountryId = Convert.ToInt32(CountryList?.Where(x => x.Text == Country).FirstOrDefault().Value);
                                                userDetails.ZipCode = PostCode;
                                                userDetails.Mobile1 = MobileNo1;
                                                userDetails.Mobile2 = MobileNo2;
                                                userDetails.AddressLine1 = Address1;
                                                userDetails.AddressLine2 = Address2;
                                                // Both the edited user id and the editor id come
                                                // from the stored UserID, which falls back to 0 if
                                                // none is stored.
                                                userDetails.User_Idx = Preferences.Get("UserID", 0);
                                                userDetails.CreatedBy = Preferences.Get("UserID", 0);
                                                var respons = await webServiceManager.UpdateUserProfile(userDetails);
                                                IsBusy = false;
                                                // ErrorCode 0 means success; any other code shows
                                                // the service's error message.
                                                if (respons.ErrorCode == 0)
                                                {
                                                    // Sets a stored flag recording that the profile was
                                                    // updated.
                                                    Preferences.Set("UserUpdate", true);
                                                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Success, AppResources.profileisupdated, async () =>
                                                    {
                                                        // This absolute route rebuilds the stack with the
                                                        // dashboard and home page, and it runs only after
                                                        // the success alert is dismissed.
                                                        await _navigationService.NavigateAsync("/DashBoardPage/NavigationPage/HomePage");
                                                    }));
                                                }
                                                else
                                                {
                                                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, respons.ErrorMessage));
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                // Resets the busy state so the form is usable again
                                                // after a failed call or a failed country lookup.
                                                IsBusy = false;
                                                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, e.Message));
                                            }
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, AppResources.fillalldetails));
                    return;
                });
            }
        }
    }
}
