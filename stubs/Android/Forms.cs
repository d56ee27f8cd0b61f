// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init installs headless platform services on the phone's UI
// thread (Android.OS.MainLooper), FormsAppCompatActivity.LoadApplication runs the Forms app and plays the renderer's
// part (Appearing/Disappearing), EntryRenderer and ExportRenderer only as the Droid head declares them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static Context context;

        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static Context Context => context;

        public static void Init(Context activity, Bundle bundle)
        {
            context = activity;
            Device.PlatformServices = new Platform.Android.PhonePlatformServices();
            Device.Info = new Platform.Android.PhoneScreen();
            // The idiom is always Phone in this stub, whereas Xamarin.Forms on Android picks
            // Phone, Tablet or TV from the device's configuration.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResourcesProvider>();
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target)
        {
            Handler = handler;
            Target = target;
        }

        public Type Handler { get; }
        public Type Target { get; }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity
    {
        protected void LoadApplication(Application application)
        {
            HeadlessRenderer.Show(application);
            application.SendStart();
        }
    }

    // Plays the renderer: after each piece of UI work, the pages that became visible get Appearing and those
    // hidden Disappearing (the modal stack's top or MainPage, a NavigationPage's current page, a FlyoutPage's detail).
    static class HeadlessRenderer
    {
        static Application application;
        static List<Page> shown = new List<Page>();

        internal static void Show(Application app)
        {
            application = app;
            MainLooper.AfterRun = Update;
        }

        static bool Update()
        {
            var changed = false;
            // Appearing handlers may change what is shown: go on until it stays the same.
            for (var round = 0; round < 10; round++)
            {
                var now = new List<Page>();
                var main = application.MainPage;
                Collect(main?.Navigation.ModalStack.LastOrDefault() ?? main, now);
                var gone = shown.Where(p => !now.Contains(p)).Reverse().ToList();
                var come = now.Where(p => !shown.Contains(p)).ToList();
                if (gone.Count == 0 && come.Count == 0)
                    break;
                shown = now;
                changed = true;
                gone.ForEach(p => p.SendDisappearing());
                come.ForEach(p =>
                {
                    ((IVisualElementController)p).IsPlatformEnabled = true;
                    p.SendAppearing();
                });
            }
            return changed;
        }

        static void Collect(Page page, List<Page> into)
        {
            if (page == null)
                return;
            into.Add(page);
            if (page is FlyoutPage flyout)
                Collect(flyout.Detail, into);
            else if (page is IPageContainer<Page> container)
                Collect(container.CurrentPage, into);
        }
    }

    sealed class PhonePlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => !MainLooper.IsUiThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// This is always Unspecified in this stub, whereas Xamarin.Forms on Android reports Light
        /// or Dark from the system's night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

        public void BeginInvokeOnMainThread(Action action) => MainLooper.Post(action);

        // Repeats while the callback returns true, as Device.StartTimer does.
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick()
            {
                if (callback())
                    MainLooper.PostDelayed(Tick, interval);
            }
            MainLooper.PostDelayed(Tick, interval);
        }

        public Ticker CreateTicker() => new LooperTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 18;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync() : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStore();

        /// <summary>
        /// This stub only writes a line, whereas Xamarin.Forms on Android starts a view intent so
        /// that another app opens the address.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[phone] open {uri}");

        public void QuitApplication() => Console.WriteLine("[phone] the app quit");

        // Nothing is drawn, so native views take no room.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
    }

    // The app's own storage (Forms keeps its image cache there): a folder in the phone's data folder.
    sealed class AppStore : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "store", path);
        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    // Animation frames, every 16 ms on the UI thread while an animation runs.
    sealed class LooperTicker : Ticker
    {
        static readonly TimeSpan Frame = TimeSpan.FromMilliseconds(16);
        int run;

        protected override void EnableTimer()
        {
            var mine = ++run;
            void Tick()
            {
                if (run != mine)
                    return;
                SendSignals(-1);
                MainLooper.PostDelayed(Tick, Frame);
            }
            MainLooper.PostDelayed(Tick, Frame);
        }

        protected override void DisableTimer() => run++;
    }

    // A 1080 x 1920 screen at 3 pixels a unit.
    sealed class PhoneScreen : DeviceInfo
    {
        /// <summary>
        /// These sizes are fixed in this stub, whereas on Android they come from the real display's
        /// metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// This stub gives an empty dictionary, whereas Xamarin.Forms on Android supplies the
        /// Device.Styles text styles, such as TitleStyle and BodyStyle.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    // Nothing is drawn on the stand-in phone, so no renderer is ever made: the Droid head's renderer compiles against this.
    public class EntryRenderer
    {
        public EntryRenderer(Context context)
        {
        }

        public global::Android.Widget.EditText Control { get; private set; }

        /// <summary>
        /// Only Control is created here, whereas the real EntryRenderer also copies the Entry's
        /// text, colors, keyboard and other properties onto the native field.
        /// </summary>
        protected virtual void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            if (Control == null && e.NewElement != null)
                Control = new global::Android.Widget.EditText();
        }
    }
}
