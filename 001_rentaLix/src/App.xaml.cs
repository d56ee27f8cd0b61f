/*
 * Starts the app by setting a display theme, applying the saved language, watching network
 * connectivity and then opening either the login page or the one-time login page, depending on
 * whether an access token is stored. Connectivity changes push or pop a modal InternetConnectivity
 * page on the current main page. RegisterTypes maps each page to its view model so that navigation
 * strings such as "NavigationPage/LoginPage" can resolve them. DisplayMode runs before any
 * navigation, so the theme is set before the first page is requested.
 */
using System;
using System.Linq;
using Prism;
using Prism.Ioc;
using rentaLix.ViewModels;
using rentaLix.Views;
using Xamarin.Forms;
using rentaLix.Helpers;
using rentaLix.Model;
using Plugin.Multilingual;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace rentaLix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App
    {
        /// <summary>
        /// Chains to the initializer overload with null, so no platform initializer is supplied.
        /// </summary>
        public App() : this(null)
        {
        }

        public App(IPlatformInitializer initializer) : base(initializer)
        {
                     
        }

        /// <summary>
        /// Re-runs the whole initialization. Each call repeats the theme, language, flag and
        /// navigation steps and attaches the connectivity handler again.
        /// </summary>
        public void iOSOPen()
        {
            OnInitialized();
        }
        protected override void OnInitialized()
        {
            try
            {
                InitializeComponent();
                DisplayMode();
                // Missing preferences fall back to an empty code and the name "English", so a
                // first launch still passes both values in the LanguageModel.
                var code = Preferences.Get("CountryCode", "");
                var name= Preferences.Get("Country","English");

                CommanHelper.LanguageChangeHelper(new LanguageModel() { Country = name, CountryCode = code });
                // From here on, every network change runs HandleConnectivityChanged.
                Connectivity.ConnectivityChanged += HandleConnectivityChanged;
                Device.SetFlags(new string [] {"SwipeView_Experimental", "Expander_Experimental", "Shapes_Experimental", "RadioButton_Experimental", "AppTheme_Experimental"});
                // An empty or missing access_token goes to the full login, and any stored token
                // goes to the one-time login page. Neither navigation is awaited, so errors inside
                // it end up in the returned task rather than in the catch below.
                if (string.IsNullOrEmpty(Preferences.Get("access_token", "")))
                {
                    NavigationService.NavigateAsync("NavigationPage/LoginPage");
                }

                else
                {
                    NavigationService.NavigateAsync("NavigationPage/OneTimeLoginPage");
                }
            }
            catch (Exception ex)
            {
                // A failure in any earlier step is only written to the console, and the remaining
                // steps in the try are skipped.
                Console.WriteLine(ex.Message);
            }
            
        }
     
        public void DisplayMode()
        {
            // RequestedTheme is an OSAppTheme value, so the string is Dark, Light or Unspecified,
            // and only Unspecified reaches the final else branch.
            var checkTheme = Application.Current.RequestedTheme.ToString();
            if(checkTheme== "Dark")
            {
                Application.Current.UserAppTheme = OSAppTheme.Dark;
            }
            else if (checkTheme == "Light")
            {
                Application.Current.UserAppTheme = OSAppTheme.Light;
            }
            else
            {
                // With no system theme, the stored DisplayMode preference decides. Any value other
                // than "Dark", including the empty default, gives Light.
                Preferences.Set("IsDisplayMode", "No");
                var theme = Preferences.Get("DisplayMode", "");
                if (theme == "Dark")
                {
                    Application.Current.UserAppTheme = OSAppTheme.Dark;
                }
                else
                {
                    Application.Current.UserAppTheme = OSAppTheme.Light;
                }
            }
            
        }

        void HandleConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Only the top of the modal stack is checked. If another modal sits above the notice,
            // shown is false and a second notice is pushed when the network drops.
            var shown = Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() is InternetConnectivity;
            if (e.NetworkAccess != NetworkAccess.Internet)
            {
                // A change reported without internet shows the InternetConnectivity page unless it is up.
                if (!shown)
                    Application.Current.MainPage.Navigation.PushModalAsync(new InternetConnectivity());
            }
            else
            {
                // A change that reports internet access removes the notice page if it is shown.
                if (shown)
                    Application.Current.MainPage.Navigation.PopModalAsync(true);
            }
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
           
            // Registered without a view model because it only serves as the container segment in
            // the startup navigation strings.
            containerRegistry.RegisterForNavigation<NavigationPage>();
            
            // Each registration lets a page be named by its type in a navigation string and pairs
            // it with the view model that is created alongside it.
            containerRegistry.RegisterForNavigation<DashBoardPage, DashBoardPageViewModel>();
            containerRegistry.RegisterForNavigation<LoginPage, LoginPageViewModel>();
            containerRegistry.RegisterForNavigation<OneTimeLoginPage, OneTimeLoginViewModel>();
            containerRegistry.RegisterForNavigation<ForgotPasswordPage, ForgotPasswordPageViewModel>();
            containerRegistry.RegisterForNavigation<HomePage, HomePageViewModel>();

            containerRegistry.RegisterForNavigation<HelpPage, HelpPageViewModel>();
            containerRegistry.RegisterForNavigation<RegistrationPage, RegistrationPageViewModel>();
            containerRegistry.RegisterForNavigation<AccessKeyPage,AccessKeyPageViewModel>();
            containerRegistry.RegisterForNavigation<TokenPage, TokenPageViewModel>();
            containerRegistry.RegisterForNavigation<ConfirmPasswordPage, ConfirmPasswordPageViewModel>();
            containerRegistry.RegisterForNavigation<CubesListPage, CubesListPageViewmodel>();
            containerRegistry.RegisterForNavigation<AlertListPage, AlertListViewModel>();
            containerRegistry.RegisterForNavigation<AlertDetailPage, AlertDetailViewModel>();
            containerRegistry.RegisterForNavigation<MapPage, MapPageViewModel>();
            containerRegistry.RegisterForNavigation<ImagePage, ImageViewModel>();
            containerRegistry.RegisterForNavigation<MessagePage, MessagePageViewModel>();
            containerRegistry.RegisterForNavigation<AddNewMessage, AddNewMessageViewModel>();
            containerRegistry.RegisterForNavigation<MessageDetailPage, MessageDetailViewModel>();
            containerRegistry.RegisterForNavigation<MessagePage,MessagePageViewModel>();
            containerRegistry.RegisterForNavigation<Glossary,GlossaryViewModel>();
            containerRegistry.RegisterForNavigation<UserGuidePage, UserGuidePageViewModel>();
            containerRegistry.RegisterForNavigation<BluetoothPage, BluetoothViewModel>();
            containerRegistry.RegisterForNavigation<NavigatingScreenPage, NavigatingScreenPageViewModel>();
            containerRegistry.RegisterForNavigation<ActiveDevice,ActiveDeviceViewModel>();
            containerRegistry.RegisterForNavigation<SleepLoraPage, SleepLoraPageViewModel>();
            containerRegistry.RegisterForNavigation<CompleteRegistration, CompleteRegistrationViewModel>();
            containerRegistry.RegisterForNavigation<FirstTimeChangePassword, FirstTimeChangePasswordViewModel>();
            containerRegistry.RegisterForNavigation<MessageSupportPage, MessageSupportPageViewModel>();
            containerRegistry.RegisterForNavigation<TagListt, TagListtViewModel>();
            containerRegistry.RegisterForNavigation<ChangePassword, ChangePasswordViewModel>();
            containerRegistry.RegisterForNavigation<MyAccount, MyAccountViewModel>();
             containerRegistry.RegisterForNavigation<EditAccount, EditAccountViewModel>();
            containerRegistry.RegisterForNavigation<AlertMap, AlertMapViewModel>();
        }
    }
}
