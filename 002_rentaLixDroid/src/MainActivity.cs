using Android.App;
using Android.OS;
using rentaLix.DependencyServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace rentaLix.Droid
{
    /// <summary>
    /// The launcher activity: starts Xamarin.Forms, the maps and the platform services, then loads the shared App.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/MainTheme", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        public static MainActivity Instance { get; private set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Instance = this;
            Forms.Init(this, bundle);
            Xamarin.FormsGoogleMaps.Init(this, bundle, new CachingNativeBitmapDescriptorFactory());
            DependencyService.Register<ILocationPopUp, OnLocationService>();
            DependencyService.Register<IPhoneCall, PhoneCallAndroid>();
            // The shared code reads the phone's serial number (login, active device) from this preference.
            Preferences.Set("SerialNumber", Build.Serial);
            LoadApplication(new App());
        }

        /// <summary>
        /// Asks the user to turn on the phone's location (the system's location-settings prompt).
        /// </summary>
        public void DisplayLocationSettingsRequest()
        {
            new AlertDialog.Builder(this)
                .SetTitle("Location settings")
                .SetMessage("For a better experience, turn on device location.")
                .SetPositiveButton("OK", (sender, args) => { })
                .Show();
        }
    }
}
