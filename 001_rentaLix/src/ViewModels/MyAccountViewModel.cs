/*
 * Shows the signed-in user's profile. CallApi fetches the details for the stored user id, copies
 * them into bindable properties and keeps the whole response in userDetails. The constructor
 * starts CallApi without awaiting it, so the fields fill in once the request finishes.
 * EditAccountCmd first refreshes the data with another CallApi call and then passes userDetails to
 * the edit page, so the edit page gets the latest fetched data.
 */
using System;
using rentaLix.AppResource;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.Helpers;
using rentaLix.Model;
using rentaLix.ServiceConfiguration;
using Prism.Commands;
using Prism.Navigation;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;

namespace rentaLix.ViewModels
{
    public class MyAccountViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        readonly WebServiceManager webServiceManager;
        /// <summary>
        /// Starts as an empty model so EditAccountCmd has something to pass even if no fetch has
        /// succeeded; a successful fetch replaces it with the server's object.
        /// </summary>
        UserDetailsModel userDetails;

        public MyAccountViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            userDetails = new UserDetailsModel();
            _navigationService = navigationService;
            webServiceManager = new WebServiceManager();
            // Not awaited: construction returns at once and the request runs in the background.
            CallApi();
        }

        private string name;
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        private string address1;
        public string Address1
        {
            get { return address1; }
            set { SetProperty(ref address1, value); }
        }

        private string address2;
        public string Address2
        {
            get { return address2; }
            set { SetProperty(ref address2, value); }
        }

        private string country;
        public string Country
        {
            get { return country; }
            set { SetProperty(ref country, value); }
        }

        private string zipcode;
        public string ZipCode
        {
            get { return zipcode; }
            set { SetProperty(ref zipcode, value); }
        }

        private string email;
        public string Email
        {
            get { return email; }
            set { SetProperty(ref email, value); }
        }

        private string username;
        public string UserName
        {
            get { return username; }
            set { SetProperty(ref username, value); }
        }

        private string gender;
        public string Gender
        {
            get { return gender; }
            set { SetProperty(ref gender, value); }
        }

        private string mobileno1;
        public string MobileNo1
        {
            get { return mobileno1; }
            set { SetProperty(ref mobileno1, value); }
        }

        private string mobileno2;
        public string MobileNo2
        {
            get { return mobileno2; }
            set { SetProperty(ref mobileno2, value); }
        }

        /// <summary>
        /// EmergencyNo1 and EmergencyNo2 are not filled by CallApi, so they stay null unless set
        /// elsewhere.
        /// </summary>
        string emergencyno1;
        public string EmergencyNo1
        {
            get { return emergencyno1; }
            set { SetProperty(ref emergencyno1, value); }
        }

        string emergencyno2;
        public string EmergencyNo2
        {
            get { return emergencyno2; }
            set { SetProperty(ref emergencyno2, value); }
        }

        public async Task CallApi()
        {
            try
            {
                // The request and the property updates run on a thread-pool task, and that single
                // task is then awaited through Task.WhenAll.
                Task taskOne = Task.Run(async () =>
                {
                    IsBusy = true;

                        var response = await webServiceManager.GetUserDetails(
                            Xamarin.Essentials.Preferences.Get("UserID", 0));
                    // ErrorCode 0 means success; any other code shows the server's message and
                    // leaves the previous values in place.
                    if (response.ErrorCode == 0)
                    {
                        userDetails = response.Data;
                        // First and last name are joined with one space, e.g. "Ann" and "Lee" give
                        // "Ann Lee".
                        Name = response.Data.FName + " " + response.Data.LName;
                        Address1 = response.Data.AddressLine1;
                        Address2 = response.Data.AddressLine2;
                        ZipCode = response.Data.ZipCode;
                        Country = response.Data.Country;
                        Email = response.Data.Email;
                        UserName = response.Data.UserName;
                        MobileNo1 = response.Data.Mobile1;
                        MobileNo2 = response.Data.Mobile2;
                        Gender = response.Data.Sex;
                    }
                    else
                    {
                        await PopupNavigation.Instance.PushAsync(
                            new AlertPop_Up(AppResources.Failed, response.ErrorMessage));
                    }
                });

                await Task.WhenAll(new Task[] { taskOne });
                // Reached only when the task completes; if an exception escapes it, the catch
                // below clears the busy flag instead, and the page keeps the values it already
                // had.
                IsBusy = false;
            }
            catch (Exception)
            {
                IsBusy = false;
            }
        }

        public DelegateCommand EditAccountCmd
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    await CallApi();
                    // The user details are passed under the key "EditModel", which the target page
                    // reads from its navigation parameters.
                    await _navigationService.NavigateAsync("EditAccount",
                        ("EditModel", userDetails));
                }
                );
            }
        }

    }

}
