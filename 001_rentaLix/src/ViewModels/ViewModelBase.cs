/*
 * Shared state and behaviour for the page view models. The constructor reads the saved "Country"
 * preference and subscribes to the static Connectivity.ConnectivityChanged event. Prism must call
 * Destroy to remove that handler. The language picker is driven by IsLanguageVisible: showing it
 * fills LanguageList, and picking an entry in ExecuteLanguageCommand applies the language, opens
 * LoginPage and hides the picker.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using rentaLix.AppResource;
using rentaLix.Helpers;
using rentaLix.Model;
using rentaLix.ServiceConfiguration;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace rentaLix.ViewModels
{
    /// <summary>
    /// Base for page view models. It provides busy and connectivity flags, the themed logo,
    /// language selection, and Prism navigation hooks that do nothing by default (Destroy stops listening for connectivity).
    /// </summary>
    public class ViewModelBase : BindableBase, IInitialize, INavigationAware, IDestructible
    {
        protected INavigationService NavigationService { get; private set; }

        public ViewModelBase(INavigationService navigationService)
        {
            // Falls back to "English" when no language has been saved.
            LanguageType = Xamarin.Essentials.Preferences.Get("Country", "English");
            NavigationService = navigationService;
            // A static event holds a reference to this handler, so the view model stays reachable
            // until Destroy unsubscribes it.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // IsInternet is set to the inverse of Constants.Internet, so it is true while offline
            // and works as a "show no-connection" flag. It changes only when connectivity changes,
            // which means it starts false whatever the network state is.
            if (Constants.Internet)
            {
                IsInternet = false;
            }
            else
            {
                IsInternet = true;
            }
        }

        private string title;
        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        /// <summary>
        /// Read from resources when the view model is built, so it uses the culture active at that
        /// moment.
        /// </summary>
        private string _LoadingText = AppResources.Pleasewait;
        public string LoadingText
        { 
            get => _LoadingText; set => SetProperty(ref _LoadingText, value);
        }

        private string _Logo;
        public string Logo
        {
            get
            {
                // The getter recomputes the file name on every read: test builds always get the
                // test logo, otherwise the app's dark theme picks the dark variant; a value
                // assigned through the setter is replaced on the next read.
                if (Constants.ForTest)
                {
                    _Logo = "Logotest.png";
                }
                else
                {
                    if (Application.Current.UserAppTheme == OSAppTheme.Dark)
                    {
                        _Logo = "DarkModeLogo.png";
                    }
                    else
                    {
                        _Logo = "logo.png";
                    }
                }

                return _Logo;
            }
            set => SetProperty(ref _Logo, value);
        }

        private bool _CanExecute = true;

        public bool CanExecute
        {
            get
            {
                return _CanExecute;
            }
            set
            {
                SetProperty(ref _CanExecute, value);
            }
        }

        private bool isBusy;
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                SetProperty(ref isBusy, value);
            }
        }

        private bool isInternet;
        public bool IsInternet
        {
            get
            {
                return isInternet;
            }
            set
            {
                SetProperty(ref isInternet, value);
            }
        }

        private DelegateCommand _NoInternetCommand;
        public DelegateCommand NoInternetCommand =>
            _NoInternetCommand ?? (_NoInternetCommand = new DelegateCommand(ExecuteNoInternetCommand));

        void ExecuteNoInternetCommand()
        {
            // Clears the no-connection flag, which dismisses whatever the view binds to it without
            // rechecking the network.
            IsInternet = false;
        }

        public virtual void Initialize(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }
        /// <summary>
        /// Prism calls this when the page is removed; skipping it leaves the connectivity handler
        /// attached.
        /// </summary>
        public virtual void Destroy()
        {
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
        }

        private ObservableCollection<LanguageModel> _LanguageList;
        public ObservableCollection<LanguageModel> LanguageList
        {
            get => _LanguageList;
            set => SetProperty(ref _LanguageList, value);
        }

        private bool _IsLanguageVisible;
        public bool IsLanguageVisible
        {
            get => _IsLanguageVisible;
            set
            {
                SetProperty(ref _IsLanguageVisible, value);
                if (value)
                {
                    // Each show builds a fresh two-entry list; the English entry has an empty
                    // CountryCode.
                    LanguageList = new ObservableCollection<LanguageModel>
                {
                    new LanguageModel{Country="English",CountryCode=""},
                    new LanguageModel { Country = "Welsh", CountryCode = "cy" }
                };
                }
                else
                {
                    // Hiding empties the list built by the last show in place.
                    LanguageList.Clear();
                }


            }
        }

        private string _LanguageType = "English";
        public string LanguageType
        {
            // Returns the first three letters of the stored name, so "English" reads as "Eng" and
            // "Welsh" as "Wel". A stored value shorter than three characters makes Substring throw
            // ArgumentOutOfRangeException, and null stays null.
            get => _LanguageType?.Substring(0, 3);
            set => SetProperty(ref _LanguageType, value);
        }

        public virtual void ExecuteLanguageCommand(LanguageModel x)
        {
            CommanHelper.LanguageChangeHelper(x);
            // The navigation is not awaited, so the picker is hidden before the LoginPage
            // navigation completes.
            NavigationService.NavigateAsync("LoginPage");
            IsLanguageVisible = false;
        }
    }
}
