/*
 * Saves the Firebase instance ID token to app preferences under "NotificationToken" each time
 * Firebase reports a token refresh, and logs it to the console.
 */
using System;

using Android.App;
using Android.Content;
using Android.Util;
using Firebase.Iid;
using Xamarin.Essentials;

namespace rentaLix.Droid.NotificationHendler
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class NotificationTokenService : FirebaseInstanceIdService
    {
        private const string TAG = "MyFirebaseIIDService";

        public override void OnTokenRefresh()
        {
            // Overwrites the previously stored token, so the key holds the most recently reported
            // value.
            Preferences.Set("NotificationToken", FirebaseInstanceId.Instance.Token);
            Console.WriteLine("TokenHehe = " + FirebaseInstanceId.Instance.Token);
        }
    }
}
