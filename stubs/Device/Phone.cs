// The stand-in phone: starts the app as Android does (MainApplication, then the activity marked
// MainLauncher), runs its UI thread until it is idle, and carries out what the user does on the
// screen (type, tap, pick, back, menu, scroll) and what happens to the phone (push messages, a new
// messaging token, network, Bluetooth devices in range, the camera).
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.OS;
using Android.Runtime;
using Firebase.Iid;
using Firebase.Messaging;
using Plugin.BLE;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing.Net.Mobile.Forms;
using FormsApp = Xamarin.Forms.Application;

namespace StandInPhone
{
    public class Phone
    {
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(150), DelayWindow = TimeSpan.FromSeconds(3.5), Cap = TimeSpan.FromSeconds(20);

        readonly List<AlertArguments> alerts = new List<AlertArguments>();
        readonly List<string> errors = new List<string>();
        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        Assembly droid;
        UiContext context;
        Screen shown;
        long timers;
        int notified, opened, shared, dialogs;

        static Phone() => DiagnosticListener.AllListeners.Subscribe(new Calls());

        public Phone(string dataFolder)
        {
            PhoneState.DataFolder = dataFolder;
        }

        // Call Start and everything after it on one thread: it becomes the phone's UI thread.
        public void Start()
        {
            MainLooper.Prepare();
            // A start is a new process: no popup of the app's previous run is left on the screen.
            PopupNavigation.Instance.Clear();
            timers = Timer.ActiveCount;
            context = new UiContext(SynchronizationContext.Current);
            SynchronizationContext.SetSynchronizationContext(context);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => alerts.Add(alert));
            (notified, opened, shared, dialogs) = (Android.App.NotificationManager.Posted.Count, PhoneState.Opened.Count, PhoneState.Shared.Count, Android.App.AlertDialog.Shown.Count);
            droid = Assembly.Load("rentaLix.Droid");
            var app = (Android.App.Application)Activator.CreateInstance(droid.GetTypes().Single(t => t.IsDefined(typeof(Android.App.ApplicationAttribute))),
                IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            app.OnCreate();
            var launcher = droid.GetTypes().Single(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true);
            app.StartActivity(new Android.Content.Intent(app, launcher));
            WaitIdle();
        }

        // Runs one command, waits until the app is idle, and returns the screen.
        public string Run(string command)
        {
            if (!MainLooper.IsUiThread)
                throw new InvalidOperationException("Use the phone from the thread that started it.");
            string error = null;
            try
            {
                Do(command.Trim());
            }
            catch (PhoneError e)
            {
                error = e.Message;
            }
            catch (Exception e)
            {
                error = "app error: " + Describe(e);
            }
            WaitIdle();
            return (error == null ? "" : "! " + error + "\n") + Screen();
        }

        // The screen as text, after what happened since the last one (notifications, opened addresses, shares, errors).
        public string Screen()
        {
            var s = new StringBuilder();
            foreach (var e in errors)
                s.AppendLine("! app error: " + e);
            errors.Clear();
            var posted = Android.App.NotificationManager.Posted;
            for (; notified < posted.Count; notified++)
                s.AppendLine($"* notification {notified + 1}: {posted[notified].Title}: {posted[notified].Text}  (open {notified + 1})  {Channel(posted[notified])}");
            for (; opened < PhoneState.Opened.Count; opened++)
                s.AppendLine("* opened " + PhoneState.Opened[opened]);
            for (; dialogs < Android.App.AlertDialog.Shown.Count; dialogs++)
                s.AppendLine("* dialog " + Android.App.AlertDialog.Shown[dialogs]);
            for (; shared < PhoneState.Shared.Count; shared++)
                s.AppendLine("* shared " + PhoneState.Shared[shared]);
            shown = StandInPhone.Screen.Show(FormsApp.Current, alerts, PopupNavigation.Instance.Stack);
            return s.Append(shown).ToString();
        }

        // The notification's channel as the phone's settings list it: id, name and its own sound.
        static string Channel(Android.App.Notification n)
        {
            Android.App.NotificationManager.Channels.TryGetValue(n.ChannelId ?? "", out var c);
            return "[channel " + n.ChannelId + (c == null ? "" : " \"" + c.Name + "\"" + (c.Sound == null ? "" : ", sound " + c.Sound)) + "]";
        }

        void Do(string command)
        {
            var (verb, rest) = Split(command);
            switch (verb.ToLowerInvariant())
            {
                case "":
                    break;
                case "type":
                    var (field, text) = Split(rest);
                    Find(field, t => t.Type != null, "type into").Type(Unquote(text));
                    break;
                case "tap":
                    Find(Unquote(rest), t => t.Tap != null, "tap").Tap();
                    break;
                case "pick":
                    var (picker, item) = Split(rest);
                    Find(picker, t => t.Pick != null, "pick in").Pick(Unquote(item));
                    break;
                case "back":
                    Back();
                    break;
                case "menu":
                    (StandInPhone.Screen.Chain(FormsApp.Current).OfType<FlyoutPage>().FirstOrDefault() ?? throw new PhoneError("this screen has no menu")).IsPresented = true;
                    break;
                case "scroll":
                    shown ??= StandInPhone.Screen.Show(FormsApp.Current, alerts, PopupNavigation.Instance.Stack);
                    StandInPhone.Screen.ScrollToEnd(shown.Lists.FirstOrDefault(l => rest.Length == 0 || Same(l.StyleId, rest)) ?? throw new PhoneError("no list to scroll" + (rest.Length == 0 ? "" : " called \"" + rest + "\"")));
                    break;
                case "push":
                    var data = new Dictionary<string, string>();
                    foreach (Match m in Regex.Matches(rest, "([^\\s=]+)=(\"([^\"]*)\"|\\S*)"))
                        data[m.Groups[1].Value] = m.Groups[3].Success ? m.Groups[3].Value : m.Groups[2].Value;
                    OnWorker(() => Service<FirebaseMessagingService>().OnMessageReceived(new RemoteMessage(data)));
                    break;
                case "token":
                    FirebaseInstanceId.Instance.Token = rest;
                    OnWorker(() => Service<FirebaseMessagingService>().OnNewToken(rest));
                    OnWorker(() => Service<FirebaseInstanceIdService>().OnTokenRefresh());
                    break;
                case "open":
                    var posted = Android.App.NotificationManager.Posted;
                    if (!int.TryParse(rest, out int n) || n < 1 || n > posted.Count)
                        throw new PhoneError("no notification " + rest);
                    posted[n - 1].ContentIntent.Send();
                    break;
                case "offline":
                case "online":
                    PhoneState.SetOnline(verb.ToLowerInvariant() == "online");
                    break;
                case "ble":
                    var (name, rssi) = Split(rest);
                    if (name == "on" || name == "off")
                        CrossBluetoothLE.RadioOn = name == "on";
                    else if (name.Length == 0 || !int.TryParse(rssi.Length == 0 ? "-60" : rssi, out int level))
                        throw new PhoneError("ble <name> [rssi], ble on, ble off");
                    else
                        CrossBluetoothLE.PutInRange(name, level);
                    break;
                case "scan":
                    var scanner = StandInPhone.Screen.Chain(FormsApp.Current).OfType<ZXingScannerPage>().FirstOrDefault() ?? throw new PhoneError("the camera scanner is not open");
                    scanner.Deliver(Unquote(rest));
                    break;
                case "photo":
                    PhoneState.NextPhoto = rest.Length == 0 ? null : Path.GetFullPath(Unquote(rest));
                    break;
                default:
                    throw new PhoneError("unknown command \"" + verb + "\" (type, tap, pick, back, menu, scroll, push, token, open, offline, online, ble, scan, photo, quit)");
            }
        }

        // Android's back key: closes the top dialog, popup or modal page, the menu, or goes back a page.
        void Back()
        {
            var app = FormsApp.Current;
            if (alerts.Count > 0)
            {
                var alert = alerts.Last();
                alerts.Remove(alert);
                alert.SetResult(false);
            }
            else if (StandInPhone.Screen.OpenPicker != null)
                StandInPhone.Screen.OpenPicker = null;
            else if (PopupNavigation.Instance.Stack.Count > 0)
                PopupNavigation.Instance.BackPressed();
            else if (app.MainPage.Navigation.ModalStack.LastOrDefault() is Page modal)
            {
                if (!modal.SendBackButtonPressed())
                    throw new PhoneError("the page kept the back key (Android would leave the app)");
            }
            else if (StandInPhone.Screen.Chain(app).OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented) is FlyoutPage flyout)
                flyout.IsPresented = false;
            else if (!app.MainPage.SendBackButtonPressed())
                throw new PhoneError("nothing to go back to (Android would leave the app)");
        }

        // By number, then x:Name or text (exact, then contained), among those that can take the command.
        Target Find(string what, Func<Target, bool> can, string verb)
        {
            shown ??= StandInPhone.Screen.Show(FormsApp.Current, alerts, PopupNavigation.Instance.Stack);
            Target target;
            if (int.TryParse(what, out int n))
            {
                target = n >= 1 && n <= shown.Targets.Count ? shown.Targets[n - 1] : throw new PhoneError("there is no " + n + " on the screen");
                if (!can(target))
                    throw new PhoneError("cannot " + verb + " " + n);
            }
            else
            {
                var list = shown.Targets.Where(can).ToList();
                target = list.FirstOrDefault(t => Same(t.Name, what) || Same(t.Text, what))
                    ?? list.FirstOrDefault(t => t.Text?.IndexOf(what, StringComparison.OrdinalIgnoreCase) >= 0 || t.Name?.IndexOf(what, StringComparison.OrdinalIgnoreCase) >= 0)
                    ?? throw new PhoneError("nothing to " + verb + " called \"" + what + "\"");
            }
            if (!target.Enabled)
                throw new PhoneError("\"" + target.Text + "\" is disabled");
            return target;
        }

        // The exception and where it was thrown, on one line.
        static string Describe(Exception e) => e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim();

        static bool Same(string a, string b) => string.Equals(a?.Trim(), b, StringComparison.OrdinalIgnoreCase);

        // Idle: nothing ran for a moment, no web call of the app under way, no Bluetooth scan, no timer
        // due soon (a Device.StartTimer soon after the command, a Task.Delay soon after it was set),
        // no async void method of the app and no Loading overlay still waiting on a timer (an HTTP
        // call's timeout runs while it is under way) or on work of the thread pool (an answer read
        // after the call), no splash in front, and no work queued for the thread pool that has not
        // started. The overlay stands for a load that is neither awaited nor async void, such as the
        // one a view model starts from its constructor.
        void WaitIdle()
        {
            var clock = Stopwatch.StartNew();
            var lastRan = TimeSpan.Zero;
            var noNewTimer = TimeSpan.Zero;
            while (clock.Elapsed < Cap)
            {
                SynchronizationContext.SetSynchronizationContext(context);
                bool ran;
                try
                {
                    ran = MainLooper.RunPending();
                }
                catch (Exception e)
                {
                    errors.Add(Describe(e));
                    ran = true;
                }
                if (ran)
                {
                    lastRan = clock.Elapsed;
                    continue;
                }
                var due = MainLooper.NextDue;
                // Timers of the last command that end lower the mark, so one set now still counts as new.
                timers = Math.Min(timers, Timer.ActiveCount);
                bool timing = Timer.ActiveCount > timers;
                if (!timing)
                    noNewTimer = clock.Elapsed;
                bool soon = clock.Elapsed < DelayWindow && due != null && clock.Elapsed + due.Value < DelayWindow || timing && clock.Elapsed - noNewTimer < DelayWindow;
                bool busy = Calls.Running || ((context.Running > 0 || ShowsLoading()) && (timing || PoolWorking())) || CrossBluetoothLE.Current.Adapter.IsScanning || InSplash() || ThreadPool.PendingWorkItemCount > 0;
                if (!soon && !busy && clock.Elapsed - lastRan > Quiet)
                    break;
                Thread.Sleep(10);
            }
            timers = Timer.ActiveCount;
        }

        // A NoHistory activity (the splash) is in front: it starts the next one by itself.
        static bool InSplash() => Android.App.Activity.Resumed?.GetType().GetCustomAttribute<Android.App.ActivityAttribute>()?.NoHistory == true;

        // Worker threads of the pool at work, besides this one.
        static bool PoolWorking()
        {
            ThreadPool.GetAvailableThreads(out int available, out _);
            ThreadPool.GetMaxThreads(out int max, out _);
            return max - available > (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
        }

        static bool ShowsLoading()
        {
            var popups = PopupNavigation.Instance.Stack;
            return FormsApp.Current?.MainPage != null && StandInPhone.Screen.ShowsLoading(popups.Count > 0 ? popups.Last() : StandInPhone.Screen.Chain(FormsApp.Current).Last());
        }

        // The Droid head's service of that kind, made once as Android does.
        T Service<T>()
        {
            if (!services.TryGetValue(typeof(T), out var service))
                services[typeof(T)] = service = Activator.CreateInstance(droid.GetTypes().Single(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract));
            return (T)service;
        }

        // Firebase calls its services on a worker thread.
        static void OnWorker(Action action) => Task.Run(action).GetAwaiter().GetResult();

        static (string, string) Split(string s)
        {
            s = s.Trim();
            int end = s.StartsWith("\"") ? s.IndexOf('"', 1) + 1 : s.IndexOfAny(new[] { ' ', '\t' });
            if (end <= 0)
                end = s.Length;
            return (Unquote(s.Substring(0, end)), s.Substring(end).Trim());
        }

        static string Unquote(string s) => s.Length >= 2 && s.StartsWith("\"") && s.EndsWith("\"") ? s.Substring(1, s.Length - 2) : s;

        // Counts the app's web calls under way, from the events .NET's HTTP client reports.
        class Calls : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            static int running;
            static long stopped;

            // A call counts until its answer had a moment to reach the app's code on the UI thread.
            public static bool Running => Volatile.Read(ref running) > 0 || Environment.TickCount64 - Interlocked.Read(ref stopped) < 300;
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this);
            }
            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                    Interlocked.Increment(ref running);
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                {
                    Interlocked.Exchange(ref stopped, Environment.TickCount64);
                    Interlocked.Decrement(ref running);
                }
            }
            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }

        // The UI thread's SynchronizationContext (the looper's), counting the app's async void
        // methods that are still running: they report to it when they start and end.
        class UiContext : SynchronizationContext
        {
            readonly SynchronizationContext looper;
            int running;

            public UiContext(SynchronizationContext looper) => this.looper = looper;

            public int Running => running;
            public override void Post(SendOrPostCallback d, object state) => looper.Post(d, state);
            public override void Send(SendOrPostCallback d, object state) => looper.Send(d, state);
            public override SynchronizationContext CreateCopy() => this;
            public override void OperationStarted() => Interlocked.Increment(ref running);
            public override void OperationCompleted() => Interlocked.Decrement(ref running);
        }
    }
}
