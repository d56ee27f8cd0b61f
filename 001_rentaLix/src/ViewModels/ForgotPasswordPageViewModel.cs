/*
 * Handles the forgot-password screen. One command receives a string naming the button pressed and
 * either goes back, opens the token page directly, or asks the server to start a reset for the
 * entered user name. Both token-page routes pass the user name plus a Message value: '1' for the
 * Already button, which makes no server call, and '0' after a successful request.
 */
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.ServiceConfiguration;

namespace rentaLix.ViewModels
{
    public class ForgotPasswordPageViewModel : ViewModelBase
    {

        private string username;
        public string Username
        {
            get { return username; }
            set { SetProperty(ref username, value); }
        }
        private readonly INavigationService _navigationService;
        private readonly WebServiceManager webServiceManager;
        public ForgotPasswordPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            _navigationService = navigationService;
            webServiceManager = new WebServiceManager();
        }

        #region <- Commands->
        DelegateCommand<string> _AccessNextCommand;
        public DelegateCommand<string> AccessNextCommand => _AccessNextCommand ?? (_AccessNextCommand = new DelegateCommand<string>(async (string name) => await ExecuteAccessNextCommand(name)));

        async Task ExecuteAccessNextCommand(string name)
        {
            try
            {
                // The connection check runs before the switch, so even Cancel is blocked while
                // offline.
                if (!Constants.Internet)
                {
                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResource.AppResources.No_Internet, AppResource.AppResources.Checkyourinternetconnection));
                    return;
                }
                // Names other than Cancel, Already and Username match no case and do nothing.
                switch (name)
                {
                    case "Cancel":

                        await _navigationService.GoBackAsync();


                        break;
                    case "Already":

                        var alreadyNavigationParams = new NavigationParameters();
                        alreadyNavigationParams.Add("Username", Username);
                        alreadyNavigationParams.Add("Message", "1");
                        await _navigationService.NavigateAsync("TokenPage", alreadyNavigationParams);


                        break;
                    case "Username":
                        {
                            // Whitespace-only input is rejected, but the untrimmed Username is
                            // what gets sent.
                            if (string.IsNullOrEmpty(Username?.Trim()))
                            {
                                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResource.AppResources.Alert, AppResource.AppResources.Usrenamecantbe));
                                return;
                            }
                            IsBusy = true;
                            // IsBusy wraps only the server call. On failure the response's
                            // ErrorMessage is shown and the page stays open.
                            var response = await webServiceManager.Forgotpassword(Username);
                            IsBusy = false;
                            if (response.IsSuccess)
                            {
                                var navigationParams = new NavigationParameters();
                                navigationParams.Add("Username", Username);
                                navigationParams.Add("Message", "0");
                                await _navigationService.NavigateAsync("TokenPage", navigationParams);

                            }
                            else
                            {
                                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResource.AppResources.Failed, response.ErrorMessage));
                            }
                        }
                        break;

                }

            }
            catch (Exception e)
            {
                // Any exception from the server call, navigation or popups is only written to the
                // console, and the command then ends quietly.
                Console.WriteLine(e.Message);
            }
        }


        #endregion
        /// <summary>
        /// Pre-fills the field from the 'Username' key whenever the previous page passes any
        /// parameters.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            if (parameters.Count != 0)
            {
                this.Username = parameters["Username"] as string;
            }
        }
    }

}
