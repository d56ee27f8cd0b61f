/*
 * Gives a web view the URL of a page showing one alert's path. Initialize reads the alert id from
 * the navigation parameters and builds wvurl from Constants.ImageUrl, a fixed path and that id as
 * a query value.
 */
using Prism.Navigation;
using System.Collections.Generic;
using Xamarin.Forms;
using rentaLix.Helpers;
using rentaLix.Model;
using rentaLix.ServiceConfiguration;
using rentaLix.Views;

namespace rentaLix.ViewModels
{
	class AlertMapViewModel : ViewModelBase
	{
        private readonly INavigationService _navigationService;

        private readonly WebServiceManager webServiceManager;
        public GPSLocations GPSobj;
        readonly List<GPSLocations> list = new List<GPSLocations>();
        public int Alertlog_id;
        string _wvurl;
        public string wvurl
        {
            get { return _wvurl; }
            set { SetProperty(ref _wvurl, value); }
        }


        public AlertMapViewModel(INavigationService navigationService) : base(navigationService)
        {
            _navigationService = navigationService;
            webServiceManager = new WebServiceManager();
        }

        public override  void Initialize(INavigationParameters parameters)
        {
            // Only a non-empty parameter set is read; with no parameters wvurl keeps its default
            // null.
            if (parameters.Count != 0)
            {

                IsBusy = true;
                Alertlog_id = (int)parameters["Alertlog_id"];
                // Example: for id 42 the URL ends in
                // "dornetor/deviceadmin/AlertPath?AlertLog_id=42", after Constants.ImageUrl.
                this.wvurl = Constants.ImageUrl + "dornetor/deviceadmin/AlertPath" + "?AlertLog_id=" + Alertlog_id;
                IsBusy = false;
            }

        }
	}
}
