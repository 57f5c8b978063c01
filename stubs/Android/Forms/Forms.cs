// Stand-in for Xamarin.Forms.Platform.Android (Forms, FormsAppCompatActivity): Forms.Init installs a
// Xamarin.Forms platform for this machine: Device.PlatformServices on the device's main thread
// (Android.OS.Looper), Device.Info, an IDeserializer that keeps Application.Current.Properties in
// <data folder>/properties.json, an ISystemResourcesProvider, and the alert / action sheet / prompt
// requests of pages kept as open dialogs for the device to show and answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        static readonly object Subscriber = new object();
        static bool _initialized;
        static Looper _looper;

        public static bool IsInitialized => _initialized;

        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static global::Android.Content.Context Context { get; private set; }

        public static void SetFlags(params string[] flags)
        {
            Device.SetFlags(flags);
        }

        public static void Init(global::Android.Content.Context activity, Bundle bundle)
        {
            Context = activity;
            var looper = Looper.MainLooper;
            if (looper != null && looper != _looper)
            {
                // The platform follows the pages after each action of the (new) main thread.
                _looper = looper;
                looper.ActionDone += AndroidPlatform.UpdateVisiblePages;
                // A new process: the dialogs of its pages come to this platform.
                MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, args) => AndroidPlatform.Open(new OpenDialog(args)));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, args) => AndroidPlatform.Open(new OpenDialog(args)));
                MessagingCenter.Subscribe<Page, PromptArguments>(Subscriber, Page.PromptSignalName, (page, args) => AndroidPlatform.Open(new OpenDialog(args)));
            }
            if (_initialized)
                return;
            _initialized = true;

            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            // Idiom and flow direction are always Phone and LeftToRight in this stub, unlike
            // Xamarin.Forms on Android, which picks Tablet on wide screens and takes the flow
            // direction from the device's layout direction.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            DependencyService.Register<IDeserializer, Deserializer>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });

        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        enum LifecycleState
        {
            Uninitialized,
            OnCreate,
            OnStart,
            OnResume,
            OnPause,
            OnStop,
            OnRestart,
            OnDestroy,
        }

        Application _application;
        LifecycleState _currentState = LifecycleState.Uninitialized;
        LifecycleState _previousState = LifecycleState.Uninitialized;

        public static int ToolbarResource { get; set; }

        public static int TabLayoutResource { get; set; }

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Xamarin.Forms.Application.Current = application;
            AndroidPlatform.SetApplication(application);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetState(LifecycleState.OnCreate);
        }

        protected override void OnStart()
        {
            base.OnStart();
            SetState(LifecycleState.OnStart);
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            SetState(LifecycleState.OnRestart);
        }

        protected override void OnResume()
        {
            base.OnResume();
            SetState(LifecycleState.OnResume);
        }

        protected override void OnPause()
        {
            base.OnPause();
            SetState(LifecycleState.OnPause);
        }

        protected override void OnStop()
        {
            base.OnStop();
            SetState(LifecycleState.OnStop);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SetState(LifecycleState.OnDestroy);
        }

        protected override void OnNewIntent(global::Android.Content.Intent intent)
        {
            base.OnNewIntent(intent);
        }

        public override void OnBackPressed()
        {
            if (AndroidPlatform.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        void SetState(LifecycleState state)
        {
            _previousState = _currentState;
            _currentState = state;
            if (_application == null)
                return;
            if (_previousState == LifecycleState.OnCreate && _currentState == LifecycleState.OnStart)
                _application.SendStart();
            else if (_previousState == LifecycleState.OnRestart && _currentState == LifecycleState.OnStart)
                _application.SendResume();
            else if (_previousState == LifecycleState.OnPause && _currentState == LifecycleState.OnStop)
                _application.SendSleep();
        }
    }

    /// <summary>An alert, action sheet or prompt that a page opened and the user has not answered.</summary>
    public class OpenDialog
    {
        readonly Action<string> _answer;

        public OpenDialog(AlertArguments args)
        {
            Kind = "alert";
            Title = args.Title;
            Message = args.Message;
            Choices = new[] { args.Accept, args.Cancel }.Where(c => c != null).ToList();
            _answer = text => args.SetResult(args.Accept != null && string.Equals(text, args.Accept, StringComparison.OrdinalIgnoreCase));
        }

        public OpenDialog(ActionSheetArguments args)
        {
            Kind = "action sheet";
            Title = args.Title;
            Choices = new List<string>();
            if (args.Destruction != null)
                Choices.Add(args.Destruction);
            Choices.AddRange(args.Buttons ?? Enumerable.Empty<string>());
            if (args.Cancel != null)
                Choices.Add(args.Cancel);
            _answer = text => args.SetResult(Choices.FirstOrDefault(c => string.Equals(c, text, StringComparison.OrdinalIgnoreCase)) ?? args.Cancel);
        }

        public OpenDialog(PromptArguments args)
        {
            Kind = "prompt";
            Title = args.Title;
            Message = args.Message;
            Placeholder = args.Placeholder;
            InitialValue = args.InitialValue;
            Choices = new[] { args.Accept, args.Cancel }.Where(c => c != null).ToList();
            _answer = text => args.SetResult(args.Cancel != null && string.Equals(text, args.Cancel, StringComparison.OrdinalIgnoreCase) ? null
                : args.Accept != null && string.Equals(text, args.Accept, StringComparison.OrdinalIgnoreCase) ? (args.InitialValue ?? string.Empty) : text);
        }

        public string Kind { get; }
        public string Title { get; }
        public string Message { get; }
        public string Placeholder { get; }
        public string InitialValue { get; }
        public List<string> Choices { get; }

        /// <summary>
        /// Closes the dialog with the user's answer: a choice's text; for a prompt, the typed text
        /// (or the accept text for the initial value, the cancel text to cancel).
        /// </summary>
        public void Answer(string text)
        {
            lock (AndroidPlatform.Dialogs)
                AndroidPlatform.Dialogs.Remove(this);
            _answer(text);
        }
    }

    /// <summary>
    /// What this platform shows: the application's pages (appearing and disappearing as they come
    /// and go), its modal pages and open dialogs.
    /// </summary>
    public static class AndroidPlatform
    {
        static List<Page> _visible = new List<Page>();
        static Application _application;

        public static List<OpenDialog> Dialogs { get; } = new List<OpenDialog>();

        public static Application Application => _application;

        internal static void Open(OpenDialog dialog)
        {
            lock (Dialogs)
                Dialogs.Add(dialog);
        }

        internal static void SetApplication(Application application)
        {
            if (_application != null)
                _application.PropertyChanged -= OnApplicationPropertyChanged;
            HideAll();
            _application = application;
            application.NavigationProxy.Inner = new ModalNavigation();
            application.PropertyChanged += OnApplicationPropertyChanged;
            UpdateVisiblePages();
        }

        static void OnApplicationPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
            {
                // A new main page replaces the whole screen, modal pages included.
                ((ModalNavigation)_application.NavigationProxy.Inner).Clear();
                UpdateVisiblePages();
            }
        }

        /// <summary>The modal pages over the main page, bottom first.</summary>
        public static IReadOnlyList<Page> ModalStack => (_application?.NavigationProxy.Inner as ModalNavigation)?.ModalStack ?? new List<Page>();

        /// <summary>The page that fills the screen: the top modal page or else the main page.</summary>
        public static Page TopPage => ModalStack.Count > 0 ? ModalStack[ModalStack.Count - 1] : _application?.MainPage;

        /// <summary>Sends appearing and disappearing to pages that came into or went out of view.</summary>
        public static void UpdateVisiblePages()
        {
            var now = new List<Page>();
            // A popup is drawn over the page below it, which stays shown.
            var modals = ModalStack;
            var firstPopup = modals.Count;
            while (firstPopup > 0 && modals[firstPopup - 1] is Rg.Plugins.Popup.Pages.PopupPage)
                firstPopup--;
            Collect(firstPopup > 0 ? modals[firstPopup - 1] : _application?.MainPage, now);
            foreach (var popup in modals.Skip(firstPopup))
                Collect(popup, now);
            foreach (var page in _visible.AsEnumerable().Reverse().Where(p => !now.Contains(p)).ToList())
                page.SendDisappearing();
            var before = _visible;
            _visible = now;
            foreach (var page in now.Where(p => !before.Contains(p)))
            {
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            }
        }

        static void HideAll()
        {
            foreach (var page in _visible.AsEnumerable().Reverse())
                page.SendDisappearing();
            _visible = new List<Page>();
        }

        static void Collect(Page page, List<Page> pages)
        {
            if (page == null)
                return;
            pages.Add(page);
            if (page is FlyoutPage flyout)
            {
                Collect(flyout.Flyout, pages);
                Collect(flyout.Detail, pages);
            }
            else if (page is IPageContainer<Page> container)
            {
                Collect(container.CurrentPage, pages);
            }
        }

        /// <summary>The hardware back key: the top modal page first, then the main page.</summary>
        public static bool SendBackButtonPressed()
        {
            if (_application == null)
                return false;
            var modals = ModalStack;
            if (modals.Count > 0)
            {
                var top = modals[modals.Count - 1];
                if (top.SendBackButtonPressed())
                    return true;
                _application.NavigationProxy.PopModalAsync();
                return true;
            }
            return _application.MainPage?.SendBackButtonPressed() ?? false;
        }

        class ModalNavigation : INavigation
        {
            readonly List<Page> _modals = new List<Page>();

            public IReadOnlyList<Page> ModalStack => _modals.ToList();

            public IReadOnlyList<Page> NavigationStack => new List<Page>();

            public void Clear()
            {
                _modals.Clear();
            }

            public Task PushModalAsync(Page page) => PushModalAsync(page, true);

            /// <summary>
            /// The animated flag is ignored here and the returned task is already complete, unlike
            /// Xamarin.Forms, which animates the change and completes the task when the animation
            /// ends.
            /// </summary>
            public Task PushModalAsync(Page page, bool animated)
            {
                _modals.Add(page);
                UpdateVisiblePages();
                return Task.CompletedTask;
            }

            public Task<Page> PopModalAsync() => PopModalAsync(true);

            public Task<Page> PopModalAsync(bool animated)
            {
                if (_modals.Count == 0)
                    throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
                var page = _modals[_modals.Count - 1];
                _modals.RemoveAt(_modals.Count - 1);
                UpdateVisiblePages();
                return Task.FromResult(page);
            }

            const string NotGlobal = " is not supported globally on Android, please use a NavigationPage.";

            public void InsertPageBefore(Page page, Page before) => throw new InvalidOperationException("InsertPageBefore" + NotGlobal);
            public Task<Page> PopAsync() => throw new InvalidOperationException("PopAsync" + NotGlobal);
            public Task<Page> PopAsync(bool animated) => throw new InvalidOperationException("PopAsync" + NotGlobal);
            public Task PopToRootAsync() => throw new InvalidOperationException("PopToRootAsync" + NotGlobal);
            public Task PopToRootAsync(bool animated) => throw new InvalidOperationException("PopToRootAsync" + NotGlobal);
            public Task PushAsync(Page page) => throw new InvalidOperationException("PushAsync" + NotGlobal);
            public Task PushAsync(Page page, bool animated) => throw new InvalidOperationException("PushAsync" + NotGlobal);
            public void RemovePage(Page page) => throw new InvalidOperationException("RemovePage" + NotGlobal);
        }
    }

    class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => !(Looper.MainLooper?.IsCurrentThread ?? true);

        /// <summary>
        /// This stub always answers Light, unlike Xamarin.Forms on Android, which reads the night
        /// mode of the device's current configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

        public Ticker CreateTicker() => new AndroidTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                return string.Concat(bytes.Select(b => b.ToString("x2")));
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Default:
                    return typeof(Button).IsAssignableFrom(targetElementType) ? 14 : 14;
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Title:
                    return 24;
                default:
                    throw new ArgumentOutOfRangeException(nameof(size));
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorageFile(Path.Combine(global::Android.App.Application.DataDirectory, "isolated"));

        /// <summary>Opens the uri with another app (a browser, the dialer...): an activity the device records.</summary>
        public void OpenUriAction(Uri uri)
        {
            global::Android.App.Application.Context.StartActivity(new global::Android.Content.Intent("android.intent.action.VIEW", global::Android.Net.Uri.Parse(uri.ToString())));
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var looper = Looper.MainLooper;
            void Tick()
            {
                if (callback())
                    looper.PostDelayed(Tick, (long)interval.TotalMilliseconds);
            }
            looper.PostDelayed(Tick, (long)interval.TotalMilliseconds);
        }

        public void QuitApplication()
        {
            global::Android.App.Activity.Current?.FinishAffinity();
        }

        /// <summary>Nothing is drawn, so a view's size is that of its text in a 8x20 font.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Only a Label, Button or Entry gets a size; every other view measures 0 by 0. For
            // example, the text "Hello" gives 40 by 20, cut down to the constraints. Xamarin.Forms
            // instead measures the view's native renderer.
            string text = view is Label label ? label.Text : view is Button button ? button.Text : view is Entry entry ? entry.Text ?? entry.Placeholder : null;
            var width = Math.Min(widthConstraint, (text?.Length ?? 0) * 8);
            var height = Math.Min(heightConstraint, text == null ? 0 : 20);
            return new SizeRequest(new Size(width, height));
        }
    }

    /// <summary>Animation frames at 60 per second on the main thread.</summary>
    class AndroidTicker : Ticker
    {
        bool _enabled;

        protected override void EnableTimer()
        {
            _enabled = true;
            Post();
        }

        protected override void DisableTimer()
        {
            _enabled = false;
        }

        void Post()
        {
            Looper.MainLooper.PostDelayed(() =>
            {
                if (!_enabled)
                    return;
                SendSignals();
                Post();
            }, 16);
        }
    }

    class AndroidDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// These sizes are fixed in this stub, unlike Xamarin.Forms, which reads them from the
        /// display metrics of the device.
        /// </summary>
        public override Size PixelScreenSize => new Size(720, 1280);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 2;
    }

    class ResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            // The font sizes are fixed in this stub, unlike Xamarin.Forms on Android, which builds
            // these styles from the device's text appearances.
            resources[Device.Styles.TitleStyleKey] = LabelStyle(24);
            resources[Device.Styles.SubtitleStyleKey] = LabelStyle(16);
            resources[Device.Styles.BodyStyleKey] = LabelStyle(16);
            resources[Device.Styles.CaptionStyleKey] = LabelStyle(12);
            resources[Device.Styles.ListItemTextStyleKey] = LabelStyle(16);
            resources[Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14);
            return resources;
        }

        static Style LabelStyle(double size)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = size });
            return style;
        }
    }

    /// <summary>Keeps Application.Current.Properties in &lt;data folder&gt;/properties.json.</summary>
    class Deserializer : IDeserializer
    {
        static string FilePath => Path.Combine(global::Android.App.Application.DataDirectory, "properties.json");

        static readonly object FileLock = new object();

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            var result = new Dictionary<string, object>();
            lock (FileLock)
            {
                if (!File.Exists(FilePath))
                    return Task.FromResult<IDictionary<string, object>>(result);
                using (var doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                {
                    foreach (var property in doc.RootElement.EnumerateObject())
                    {
                        var typeName = property.Value.GetProperty("type").GetString();
                        // A type name that cannot be resolved drops its entry without an error, so
                        // that key is missing from the result.
                        var type = Type.GetType(typeName);
                        if (type == null)
                            continue;
                        result[property.Name] = JsonSerializer.Deserialize(property.Value.GetProperty("value").GetRawText(), type);
                    }
                }
            }
            return Task.FromResult<IDictionary<string, object>>(result);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            var entries = new Dictionary<string, object>();
            foreach (var pair in properties)
            {
                // Null values are never written, so after a reload their keys are absent rather
                // than null.
                if (pair.Value == null)
                    continue;
                var type = pair.Value.GetType();
                entries[pair.Key] = new Dictionary<string, object>
                {
                    ["type"] = type.Assembly == typeof(object).Assembly ? type.FullName : type.AssemblyQualifiedName,
                    ["value"] = pair.Value,
                };
            }
            lock (FileLock)
            {
                Directory.CreateDirectory(global::Android.App.Application.DataDirectory);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(entries, new JsonSerializerOptions { WriteIndented = true }));
            }
            return Task.CompletedTask;
        }
    }

    class IsolatedStorageFile : IIsolatedStorageFile
    {
        readonly string _root;

        public IsolatedStorageFile(string root)
        {
            _root = root;
            Directory.CreateDirectory(root);
        }

        string Full(string path) => Path.Combine(_root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
