/*
 * View model for the user guide page. It stores the navigation service and a WebServiceManager of
 * its own, and everything else it needs comes from ViewModelBase.
 */
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using rentaLix.AppResource;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.Helpers;
using rentaLix.Model;
using rentaLix.ServiceConfiguration;
using rentaLix.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using static rentaLix.ServiceConfiguration.Constants;

namespace rentaLix.ViewModels
{
    public class UserGuidePageViewModel : ViewModelBase
    {
        #region Constructor

        private readonly INavigationService _navigationService;
        private readonly WebServiceManager webServiceManager;

        #endregion

        public UserGuidePageViewModel(INavigationService navigationService) 
            : base(navigationService)
        {
            webServiceManager = new WebServiceManager();
            _navigationService = navigationService;
        }

        /// <summary>
        /// Leaves the state set by ViewModelBase unchanged, so the page starts with the saved
        /// language and the default busy and connectivity flags.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
           
        }
    }
}
