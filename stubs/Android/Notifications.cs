// Stand-in for Mono.Android's notification types (Android.App, Android.Media) and AndroidX.Core's NotificationCompat:
// the notification manager keeps the posted notifications for the phone to show and open.
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    public enum NotificationImportance
    {
        Low = 2,
        High = 4
    }

    [System.Flags]
    public enum PendingIntentFlags
    {
        Immutable = 0x4000000
    }

    public class Notification
    {
        internal int Id;
        internal string ChannelId, Title, Text;
        internal bool AutoCancel;
        internal PendingIntent ContentIntent;
    }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public Android.Net.Uri Sound { get; private set; }

        /// <summary>
        /// The audio attributes are dropped here, while Android keeps them with the channel.
        /// </summary>
        public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes) => Sound = sound;
    }

    public class NotificationManager
    {
        internal static readonly NotificationManager Instance = new NotificationManager();

        // The notifications in the phone's shade, oldest first; the phone removes one it opens when AutoCancel.
        internal static List<Notification> Posted = new List<Notification>();

        // A channel, once created, keeps its first settings.
        internal static Dictionary<string, NotificationChannel> Channels = new Dictionary<string, NotificationChannel>();

        public static NotificationManager FromContext(Context context) => Instance;

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            // A later channel with a known id is dropped whole, unlike Android, which still
            // updates the existing channel's name and description.
            lock (Channels)
                if (!Channels.ContainsKey(channel.Id))
                    Channels[channel.Id] = channel;
        }

        // A notification with the id of one still shown replaces it.
        public void Notify(int id, Notification notification)
        {
            notification.Id = id;
            lock (Posted)
            {
                Posted.RemoveAll(n => n.Id == id);
                Posted.Add(notification);
            }
        }
    }

    public class PendingIntent
    {
        readonly Context context;
        readonly Intent intent;

        PendingIntent(Context context, Intent intent)
        {
            this.context = context;
            this.intent = intent;
        }

        /// <summary>
        /// The request code and flags are ignored and each call makes a new object, unlike Android,
        /// which hands back a matching existing PendingIntent and applies the flags.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent);

        internal void Send() => context.StartActivity(intent);
    }
}

namespace Android.Media
{
    public enum AudioContentType
    {
        Sonification = 4
    }

    public enum AudioUsageKind
    {
        Notification = 5
    }

    public enum RingtoneType
    {
        Notification = 2
    }

    public class AudioAttributes
    {
        public AudioContentType ContentType { get; private set; }
        public AudioUsageKind Usage { get; private set; }

        public class Builder
        {
            readonly AudioAttributes attributes = new AudioAttributes();

            public Builder SetContentType(AudioContentType contentType)
            {
                attributes.ContentType = contentType;
                return this;
            }

            public Builder SetUsage(AudioUsageKind usage)
            {
                attributes.Usage = usage;
                return this;
            }

            public AudioAttributes Build() => attributes;
        }
    }

    public static class RingtoneManager
    {
        /// <summary>
        /// Gives the notification sound for any type, unlike Android, which gives the ringtone or
        /// alarm default for those types.
        /// </summary>
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/notification_sound");
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public abstract class Style
        {
        }

        // The expanded text; the phone shows the content text, which the app sets to the same.
        public class BigTextStyle : Style
        {
            public BigTextStyle BigText(string text) => this;
        }

        public class Builder
        {
            readonly Android.App.Notification notification = new Android.App.Notification();

            public Builder(Android.Content.Context context, string channelId) => notification.ChannelId = channelId;

            public Builder SetSmallIcon(int icon) => this;

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                notification.AutoCancel = autoCancel;
                return this;
            }

            public Builder SetSound(Android.Net.Uri sound) => this;

            public Builder SetStyle(Style style) => this;

            public Builder SetContentIntent(Android.App.PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Android.App.Notification Build() => notification;
        }
    }
}
