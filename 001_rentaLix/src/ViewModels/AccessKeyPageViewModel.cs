/*
 * Backs a page where the user enters either an access key or a serial number with a product code,
 * and submits the pair to look up user details before moving on to registration. Reading Accesskey
 * switches the product-code inputs on or off, and reading ProductCode or SerialNumber switches the
 * access-key input, through the IsProductCode, IsAccesskey and opacity properties. These flags
 * change only when a getter runs, such as when a binding re-reads a value after its setter raises
 * a change. NextCommand runs SaveFunction, which checks connectivity and IsAccesskey, validates
 * both fields, calls the web service and then navigates or shows an alert popup.
 */
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.Windows.Input;
using rentaLix.AppResource;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.Model;
using rentaLix.ServiceConfiguration;
using Xamarin.Forms;

namespace rentaLix.ViewModels
{
    public class AccessKeyPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly WebServiceManager webServiceManager;
        private string _Accesskey;
        /// <summary>
        /// Starts true so the access-key input is usable before anything is typed; SaveFunction
        /// also reads true as meaning no product data was entered.
        /// </summary>
        private bool _IsAccesskey = true;
        private double _AccesskeyOpecity = 1;
        private bool _IsProductCode = true;
        private double _ProductCodeOpecity = 1;
        private string _ProductCode;
        private string _SerialNumber;
        public AccessKeyPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            this._navigationService = navigationService;
            webServiceManager = new WebServiceManager();
            this.BackCommand = new Command(() =>
            {
                _navigationService.GoBackAsync();
            });
            this.NextCommand = new Command(SaveFunction);
        }
        public ICommand BackCommand { get; set; }
        public ICommand NextCommand { get; set; }
        public string Accesskey
        {
            get
            {
                // A null key leaves the product-code flags as they were (initially enabled);
                // whitespace-only text counts as empty, so "  " re-enables them.
                if (_Accesskey != null)
                {
                    if (!string.IsNullOrEmpty(_Accesskey.Trim()))
                    {
                        IsProductCode = false;
                        ProductCodeOpecity = 0.5;
                    }
                    else
                    {
                        IsProductCode = true;
                        ProductCodeOpecity = 1;
                    }
                }
                return _Accesskey;
            }
            set
            {
                SetProperty(ref _Accesskey, value);
            }
        }
        public bool IsAccesskey
        {
            get
            {
                return _IsAccesskey;
            }
            set
            {
                SetProperty(ref _IsAccesskey, value);
            }
        }
        public double AccesskeyOpecity
        {
            get
            {
                return _AccesskeyOpecity;
            }
            set
            {
                SetProperty(ref _AccesskeyOpecity, value);
            }
        }
        public string ProductCode
        {
            get
            {
                if (_ProductCode != null)
                {
                    // The access key is disabled as soon as either the product code or the serial
                    // number has non-whitespace text; the null-conditional covers a serial that is
                    // still null. E.g. product "" and serial "X1" give IsAccesskey false and
                    // opacity 0.5.
                    if (string.IsNullOrEmpty(_ProductCode.Trim()) && string.IsNullOrEmpty(_SerialNumber?.Trim()))
                    {
                        IsAccesskey = true;
                        AccesskeyOpecity = 1;
                    }
                    else
                    {
                        IsAccesskey = false;
                        AccesskeyOpecity = 0.5;
                    }
                }
                return _ProductCode;
            }
            set
            {
                SetProperty(ref _ProductCode, value);
            }
        }
        public bool IsProductCode
        {
            get
            {
                return _IsProductCode;
            }
            set
            {
                SetProperty(ref _IsProductCode, value);
            }
        }
        public double ProductCodeOpecity
        {
            get
            {
                return _ProductCodeOpecity;
            }
            set
            {
                SetProperty(ref _ProductCodeOpecity, value);
            }
        }
        public string SerialNumber
        {
            get
            {
                if (_SerialNumber != null)
                {
                    // Mirrors the ProductCode getter, so whichever of the two is read last sets
                    // the access-key state from both values.
                    if (string.IsNullOrEmpty(_SerialNumber.Trim()) && string.IsNullOrEmpty(_ProductCode?.Trim()))
                    {
                        IsAccesskey = true;
                        AccesskeyOpecity = 1;
                    }
                    else
                    {
                        IsAccesskey = false;
                        AccesskeyOpecity = 0.5;
                    }
                }
                return _SerialNumber;
            }
            set
            {
                SetProperty(ref _SerialNumber, value);
            }
        }
        private async void SaveFunction()
        {
            try
            {
                if (Constants.Internet)
                {
                    // True means the getters last saw both serial and product empty, or never ran,
                    // so there is nothing to submit.
                    if (IsAccesskey)
                    {
                        await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert,AppResources.PleaseenterProduct));
                    }
                    else
                    {
                        // Reading SerialNumber and ProductCode here runs their getters again,
                        // refreshing IsAccesskey. Both must be non-blank: e.g. serial "  " with
                        // product "ABC" passes the IsAccesskey check but fails here and shows the
                        // same alert.
                        if (!string.IsNullOrEmpty(SerialNumber?.Trim()))
                        {
                            if (!string.IsNullOrEmpty(ProductCode?.Trim()))
                            {
                                IsBusy = true;
                                // If this call throws, IsBusy is not reset on the next line; the
                                // catch below clears it instead.
                                WebServiceResult<bool> result = await webServiceManager.GetUserDetailsByProductCodeAsync(SerialNumber, ProductCode);
                                IsBusy = false;
                                // An ErrorCode of 0 counts as success whatever the boolean Data
                                // holds; the untrimmed serial and product are passed to
                                // RegistrationPage under these keys.
                                if (result.ErrorCode == 0)
                                {
                                    var param = new NavigationParameters();
                                    param.Add("SerialNumber", SerialNumber);
                                    param.Add("ProductCode", ProductCode);
                                    await _navigationService.NavigateAsync("RegistrationPage", param);

                                }
                                else
                                {
                                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, result.ErrorMessage));
                                }
                            }
                            else
                            {
                                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, AppResources.PleaseenterProduct));
                            }
                        }
                        else
                        {
                            await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, AppResources.PleaseenterProduct));
                        }
                    }
                }
                else
                {
                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.No_Internet,
                    AppResources.Checkyourinternetconnection));
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from navigation or a popup, ends here and its
                // message is shown in an alert.
                IsBusy = false;
                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, ex.Message));
            }
        }
    }
}
