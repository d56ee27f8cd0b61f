/*
 * Receives Firebase data messages and turns them into local Android notifications that reopen the
 * app through SplashActivity. OnNewToken keeps the latest push token in Preferences.
 * OnMessageReceived copies the payload's Sound value into the shared NotificationClass.Id and
 * picks one of two builders: the value "1" uses the high-importance location channel with its
 * custom sound, and any other value uses the low-importance SMS channel. Both builders read
 * "title" and "body" from the payload, register their channel on API 26 and later, and post the
 * notification with a random four-digit id.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using AndroidX.Core.App;
using Firebase.Messaging;
using System.Security.Cryptography;
using Xamarin.Forms;
using Xamarin.Essentials;
using System;
using System.Collections.Generic;
using System.Text;
using Android.Media;
using Android.Util;
using rentaLix.AppResource;

namespace rentaLix.Droid.NotificationHendler
{
    /// <summary>
    /// It is exported with the MESSAGING_EVENT filter so that Firebase Messaging can deliver
    /// messages to this service.
    /// </summary>
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class NotificationService : FirebaseMessagingService
    {
        private const string TAG = "MyFirebaseMsgService";
        static readonly string CHANNEL_ID = "location_notification";
        static readonly string SMS_CHANNEL_ID = "sms_notification";
        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);
            // The token is stored under the NotificationToken key, and each refresh overwrites the
            // previous one.
            Preferences.Set("NotificationToken", token);
            System.Console.WriteLine("TokenHehe updated");
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            try
            {
                var data = message.Data;
                // A message without a Sound key is dropped and shows no notification.
                if (message.Data.ContainsKey("Sound"))
                {
                    // Sound values are compared as strings, so only exactly "1" selects the
                    // ringtone path; values such as "01" or "true" go to the SMS path.
                    NotificationClass.Id = message.Data["Sound"].ToString();
                    if (NotificationClass.Id == "1")
                        SendNotificationWithRingtone(data);
                    else
                        SendNotification(data);
                }
            }
            catch (Exception ex)
            {
                // This catches errors from both builders, for example a payload missing "title" or
                // "body", which throws KeyNotFoundException. The error is only logged.
                System.Console.WriteLine(ex.Message);
            }


        }

        private void SendNotification(IDictionary<string, string> messageBody)
        {
            Android.Net.Uri sound = null;
            var intent = new Intent(this, typeof(SplashActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            // Immutable is given because newer Android versions require an explicit mutability
            // flag. With request code 0, every notification matches the same pending intent to
            // SplashActivity.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.Immutable);
            var id = Resource.Raw.sms_sound;
            // Builds an android.resource URI from the package name and the numeric raw resource
            // id.
            string uri = "android.resource://" + this.PackageName + "/raw/" + id.ToString();
            sound = Android.Net.Uri.Parse(uri);
            String name = this.Resources.GetString(Resource.String.sms_name);
            NotificationManager mNotificationManager = (NotificationManager)Android.App.Application.Context.GetSystemService(Android.App.Application.NotificationService);
            // Notification channels exist only from API 26, so the channel is registered there.
            // Older versions take their sound and behaviour from the builder instead.
            if (((int)Build.VERSION.SdkInt) >= 26)
            {
                NotificationChannel mChannel = new NotificationChannel(SMS_CHANNEL_ID, name, NotificationImportance.Low);
                if (mNotificationManager != null)
                {
                    mNotificationManager.CreateNotificationChannel(mChannel);
                    AudioAttributes audioAttributes = new AudioAttributes.Builder()
           .SetContentType(AudioContentType.Sonification)
           .SetUsage(AudioUsageKind.Notification).Build();
                    mChannel.SetSound(null, audioAttributes);
                }

                var notificationBuilder = new NotificationCompat.Builder(this, SMS_CHANNEL_ID).SetSmallIcon(Resource.Drawable.logo_white)
                    .SetContentTitle(messageBody["title"])
                    .SetContentText(messageBody["body"])
                    .SetAutoCancel(true)
                        .SetStyle(new NotificationCompat.BigTextStyle().BigText(messageBody["body"]))
                        .SetContentIntent(pendingIntent);
                var notificationManagerCompat = NotificationManager.FromContext(this);
                var random = new Random();
                // Random.Next(8999) returns 0 to 8998, so ids run from 1000 to 9998. Distinct ids
                // keep earlier notifications visible instead of replacing them, but two messages
                // can still draw the same id.
                int randomNumber = random.Next(8999) + 1000;
                notificationManagerCompat.Notify(randomNumber, notificationBuilder.Build());
            }
            else
            {
                // Below API 26 the channel id is ignored, and the last SetSound call, which sets
                // the system default notification sound, is the one applied.
                var notificationBuilder = new NotificationCompat.Builder(this, SMS_CHANNEL_ID).SetSmallIcon(Resource.Drawable.logo_white)
                    .SetContentTitle(messageBody["title"])
                    .SetContentText(messageBody["body"])
                    .SetAutoCancel(true)
                    .SetSound(null)
                    .SetStyle(new NotificationCompat.BigTextStyle().BigText(messageBody["body"]))
                    .SetContentIntent(pendingIntent)
                    .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification));
                var notificationManagerCompat = NotificationManager.FromContext(this);
                var random = new Random();
                int randomNumber = random.Next(8999) + 1000;
                notificationManagerCompat.Notify(randomNumber, notificationBuilder.Build());
            }
        }

        private void SendNotificationWithRingtone(IDictionary<string, string> messageBody)
        {
            // Follows the same flow as SendNotification, but uses the location_sound resource and
            // a high-importance channel, so the alert can make a sound and pop up.
            Android.Net.Uri sound = null;
            var intent = new Intent(this, typeof(SplashActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.Immutable);
            var id = Resource.Raw.location_sound;
            string uri = "android.resource://" + this.PackageName + "/raw/" + id.ToString();
            sound = Android.Net.Uri.Parse(uri);
            String name = this.Resources.GetString(Resource.String.sms_name);
            NotificationManager mNotificationManager = (NotificationManager)Android.App.Application.Context.GetSystemService(Android.App.Application.NotificationService);
            if (((int)Build.VERSION.SdkInt) >= 26)
            {
                NotificationChannel mChannel = new NotificationChannel(CHANNEL_ID, name, NotificationImportance.High);
                // The custom sound is attached only when NotificationClass.IsMessage is false. It
                // is set before CreateNotificationChannel because the app cannot change a
                // channel's sound once the channel is registered.
                if (!NotificationClass.IsMessage)
                {
                    AudioAttributes audioAttributes = new AudioAttributes.Builder()
           .SetContentType(AudioContentType.Sonification)
           .SetUsage(AudioUsageKind.Notification).Build();
                    mChannel.SetSound(sound, audioAttributes);
                }

                if (mNotificationManager != null)
                {
                    mNotificationManager.CreateNotificationChannel(mChannel);
                }

                var notificationBuilder = new NotificationCompat.Builder(this, CHANNEL_ID).SetSmallIcon(Resource.Drawable.logo_white)
                    .SetContentTitle(messageBody["title"])
                    .SetContentText(messageBody["body"])
                    .SetAutoCancel(true)
                        .SetStyle(new NotificationCompat.BigTextStyle().BigText(messageBody["body"]))
                        .SetContentIntent(pendingIntent);
                var notificationManagerCompat = NotificationManager.FromContext(this);
                var random = new Random();
                int randomNumber = random.Next(8999) + 1000;
                notificationManagerCompat.Notify(randomNumber, notificationBuilder.Build());
            }
            else
            {
                // Devices below API 26 get the custom location sound directly on the builder.
                var notificationBuilder = new NotificationCompat.Builder(this, CHANNEL_ID).SetSmallIcon(Resource.Drawable.logo_white)
                    .SetContentTitle(messageBody["title"])
                    .SetContentText(messageBody["body"])
                    .SetAutoCancel(true)
                    .SetStyle(new NotificationCompat.BigTextStyle().BigText(messageBody["body"]))
                    .SetSound(sound)
                    .SetContentIntent(pendingIntent);
                var notificationManagerCompat = NotificationManager.FromContext(this);
                var random = new Random();
                int randomNumber = random.Next(8999) + 1000;
                notificationManagerCompat.Notify(randomNumber, notificationBuilder.Build());
            }
        }
    }
}
