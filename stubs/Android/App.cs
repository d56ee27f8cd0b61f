// Stand-in for Mono.Android's Android.App, Android.Content and Android.Runtime (and AndroidX.AppCompat's
// AppCompatActivity): the application, activities started from intents, services and the manifest attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.OS;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    public static class ResourceIdManager
    {
        // Xamarin.Android renumbers the ids of library resources here; the stand-in has no libraries.
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x4000000,
        NewTask = 0x10000000
    }

    public class Context
    {
        public const string NotificationService = "notification";

        public string PackageName => Xamarin.Essentials.AppInfo.PackageName;

        public Res.Resources Resources => new Res.Resources(GetType().Assembly);

        public object GetSystemService(string name) => name == NotificationService ? Android.App.NotificationManager.Instance : null;

        // Starts the intent's activity on the UI thread, as Android does: created, then OnCreate and OnResume.
        // An intent for another app (a call, the settings screen) is shown as the phone's own screen.
        public void StartActivity(Intent intent)
        {
            if (intent.Component == null)
            {
                Console.WriteLine($"[phone] {intent.Action} {intent.Data}");
                return;
            }
            MainLooper.Post(() =>
            {
                var activity = (Android.App.Activity)Activator.CreateInstance(intent.Component);
                activity.Start(intent);
            });
        }
    }

    public class Intent
    {
        public const string ActionCall = "android.intent.action.CALL";

        public Intent(Context context, Type type) => Component = type;

        public Intent(string action) => Action = action;

        internal Type Component { get; }
        public string Action { get; }
        public Android.Net.Uri Data { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        readonly Assembly app;

        internal Resources(Assembly app) => this.app = app;

        // The name of the id in the app's Resource.String, looked up in Resources/values/strings.xml beside the program.
        public string GetString(int id)
        {
            var names = app.GetTypes().First(t => t.Name == "String" && t.DeclaringType?.Name == "Resource");
            var name = names.GetFields().First(f => f.IsLiteral && (int)f.GetRawConstantValue() == id).Name;
            var strings = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "values", "strings.xml"));
            return strings.Root.Elements("string").First(e => (string)e.Attribute("name") == name).Value;
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;

        public string[] Actions { get; }
    }

    public class Application : Context
    {
        public Application(IntPtr handle, Runtime.JniHandleOwnership transfer) => Context = this;

        public static Context Context { get; private set; }

        internal static Context Current => Context;

        public virtual void OnCreate()
        {
        }
    }

    public class Activity : Context
    {
        public Intent Intent { get; private set; }

        // The activity in front (the last one started).
        internal static Activity Resumed;

        internal void Start(Intent intent)
        {
            Intent = intent;
            Resumed = this;
            OnCreate(null, null);
            OnResume();
        }

        // Android calls this one; unless overridden it goes on to OnCreate(Bundle).
        public virtual void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState) => OnCreate(savedInstanceState);

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }
    }

    public class Service : Context
    {
    }

    public class DialogClickEventArgs : EventArgs
    {
    }

    public class AlertDialog
    {
        // The dialogs shown, oldest first, for the phone's screen.
        internal static readonly List<string> Shown = new List<string>();

        // The phone shows the dialog as text: title, message and its button.
        public class Builder
        {
            string title, message, positive;

            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                this.message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                positive = text;
                return this;
            }

            public void Show() => Shown.Add($"{title}: {message}" + (positive == null ? "" : $" [{positive}]"));
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}
