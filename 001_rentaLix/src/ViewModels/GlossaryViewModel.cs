/*
 * Picks a title and web address for a glossary or configuration page from a navigation parameter
 * on arrival, and the URL setter notifies bindings through SetProperty.
 */
using Prism.Navigation;
using rentaLix.ServiceConfiguration;

namespace rentaLix.ViewModels
{
    public class GlossaryViewModel : ViewModelBase
    {
        private string _URL;
        public string URL
        {
            get
            {
                return _URL;
            }
            set
            {
                SetProperty(ref _URL, value);
            }
        }

        public GlossaryViewModel(INavigationService navigationService) : base(navigationService)
        {
            
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            

            // With no parameters, Title and URL keep their previous values.
            if (parameters.Count > 0)
            {
                // The as int? cast turns a non-int value into null, which, like any index other
                // than 2, selects the configuration page.
                var pageIndex = parameters["0"] as int?;

                // An empty or unset CountryCode preference falls back to "en", so the query string
                // always carries a language.
                string curLang = Xamarin.Essentials.Preferences.Get("CountryCode", "") == "" ? "en" : Xamarin.Essentials.Preferences.Get("CountryCode", "");

                if (pageIndex == 2)
                {
                    Title = AppResource.AppResources.Glossary;
                    URL = Constants.ImageUrl + "dornetor/deviceadmin/glossary?lang=" + curLang;
                }
                else
                {
                    Title = AppResource.AppResources.Configuration;
                    URL = Constants.ImageUrl + "dornetor/deviceadmin/Configuration?lang=" + curLang;
                }
            }
        }
    }
}
