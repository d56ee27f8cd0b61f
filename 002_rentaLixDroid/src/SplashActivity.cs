/*
 * Shows the launch theme briefly, then starts MainActivity after a two-second delay that runs off
 * the UI thread. NoHistory keeps the splash screen out of the back stack.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;

using AndroidX.AppCompat.App;

using System.Threading.Tasks;

namespace rentaLix.Droid
{
    [Activity(Theme = "@style/LaunchTheme", MainLauncher = false, NoHistory = true)]
    public class SplashActivity : AppCompatActivity
    {
        static readonly string TAG = "X:" + typeof(SplashActivity).Name;

        public override void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            base.OnCreate(savedInstanceState, persistentState);
            Log.Debug(TAG, "SplashActivity.OnCreate");
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The work starts again on each OnResume and runs on a thread-pool task, so the UI
            // thread stays free during the delay.
            Task startupWork = new Task(() =>
            {
                SimulateStartup(); 
            });
            startupWork.Start();
        }

        /// <summary>
        /// SimulateStartup is async void, so the task that starts it finishes at the first await
        /// and does not observe any error raised after that.
        /// </summary>
        async void SimulateStartup()
        {
            Log.Debug(TAG, "Performing some startup work that takes a bit of time.");
            await Task.Delay(2000); // Simulate a bit of startup work.
            Log.Debug(TAG, "Startup work is finished - starting MainActivity.");

            StartActivity(new Intent(Application.Context, typeof(MainActivity)));
        }
    }
}
