// Stand-in for an Android phone: installs the app found beside this program, launches the activity
// marked MainLauncher through its lifecycle on a main thread, takes the user's touches as typed
// commands and prints the screen as text once the app is idle.
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using DiagnosticListener = System.Diagnostics.DiagnosticListener;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace TaskFlow.Device
{
    public class Phone : IDisposable
    {
        enum AppState
        {
            NotRunning,
            Resumed,
            Stopped,
        }

        readonly ScreenPrinter _printer = new ScreenPrinter();
        readonly TextWriter _console;
        readonly TextWriter _logcat;
        Activity _activity;
        AppState _state = AppState.NotRunning;
        int _printedErrors;
        int _printedToasts;
        int _printedShares;

        /// <summary>How long a command may keep the app busy before the screen is printed anyway.</summary>
        public TimeSpan IdleTimeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>A phone whose storage for the app is dataDir (a new folder is a newly installed app).</summary>
        public Phone(string dataDir)
        {
            Directory.CreateDirectory(dataDir);
            Android.App.Application.DataDirectory = Path.GetFullPath(dataDir);
            // App Center keeps the reports of crashes in the app's files until the next start.
            Microsoft.AppCenter.Crashes.Crashes.ReportsDirectory = Path.Combine(Android.App.Application.DataDirectory, "files", "appcenter");
            // A fresh phone: no app process, nothing on screen from an earlier phone of this process.
            Looper.MainLooper?.Quit();
            Android.OS.Process.Killed = true;
            AndroidPlatform.Dialogs.Clear();
            lock (AlertDialog.Shown)
                AlertDialog.Shown.Clear();
            lock (NotificationManager.Posted)
                NotificationManager.Posted.Clear();
            lock (Activity.StartedActivities)
                Activity.StartedActivities.Clear();
            _printedToasts = Acr.UserDialogs.UserDialogs.Toasts.Count;
            _printedShares = Plugin.Share.CrossShare.SharedMessages.Count;
            Context.StartActivityHandler = DeliverIntent;
            HttpMonitor.Start();
            // What the app writes to the console goes to the phone's log, <data>/logcat.txt.
            _console = Console.Out;
            _logcat = TextWriter.Synchronized(new StreamWriter(Path.Combine(dataDir, "logcat.txt"), true) { AutoFlush = true });
            Console.SetOut(_logcat);
        }

        public bool IsRunning => _state != AppState.NotRunning;

        /// <summary>Launches the app as the launcher icon does and returns the screen.</summary>
        public string Launch()
        {
            // StartActivity makes a new activity instance even when one is already running, and
            // the earlier activity gets no pause, stop or destroy. On a phone, the launcher icon
            // would bring the running task to the front instead.
            StartActivity(new Intent(Intent.ActionMain));
            WaitForIdle();
            return Screen();
        }

        /// <summary>Runs one command line and returns the screen after the app has settled.</summary>
        public string Run(string command)
        {
            var (verb, rest) = Split(command.Trim());
            string message = null;
            try
            {
                message = Execute(verb.ToLowerInvariant(), rest);
            }
            catch (DeviceException ex)
            {
                message = ex.Message;
            }
            WaitForIdle();
            var screen = Screen();
            return message == null ? screen : "! " + message + "\n" + screen;
        }

        string Execute(string verb, string rest)
        {
            switch (verb)
            {
                case "":
                case "show":
                    return null;
                case "tap":
                    return OnMain(() => _printer.Tap(Unquote(Require(rest, "tap NAME|TEXT"))));
                case "type":
                    {
                        var (name, text) = Split(Require(rest, "type NAME TEXT"));
                        return OnMain(() => _printer.Type(name, Unquote(text)));
                    }
                case "toggle":
                    return OnMain(() => _printer.Toggle(Unquote(Require(rest, "toggle NAME"))));
                case "pick":
                    {
                        var (name, choice) = Split(Require(rest, "pick NAME INDEX|TEXT"));
                        return OnMain(() => _printer.Pick(name, Unquote(choice)));
                    }
                case "date":
                    {
                        var (name, value) = Split(Require(rest, "date NAME yyyy-MM-dd"));
                        return OnMain(() => _printer.SetDate(name, value));
                    }
                case "time":
                    {
                        var (name, value) = Split(Require(rest, "time NAME HH:mm"));
                        return OnMain(() => _printer.SetTime(name, value));
                    }
                case "item":
                    {
                        var (name, index) = Split(Require(rest, "item LIST INDEX"));
                        return OnMain(() => _printer.TapItem(name, index));
                    }
                case "answer":
                    return OnMain(() => Answer(Unquote(rest)));
                case "menu":
                    return OnMain(() => _printer.ToggleMenu());
                case "back":
                    return Back();
                case "scan":
                    return Scan(Unquote(Require(rest, "scan TEXT")));
                case "push":
                    return Push(rest);
                case "notification":
                    return TapNotification(Require(rest, "notification N"));
                case "pause":
                    return Pause();
                case "resume":
                    return Resume();
                case "restart":
                    Restart();
                    return null;
                default:
                    throw new DeviceException("unknown command: " + verb);
            }
        }

        #region lifecycle

        void StartActivity(Intent intent)
        {
            if (Android.OS.Process.Killed || Looper.MainLooper == null)
            {
                Android.OS.Process.Killed = false;
                Looper.PrepareMainLooper();
                _printedErrors = 0;
                // A new process: no page of the earlier one still listens to messages.
                typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            }
            var type = FindLauncherActivity();
            Looper.MainLooper.Post(() =>
            {
                var activity = (Activity)Activator.CreateInstance(type);
                activity.Intent = intent;
                _activity = activity;
                Activity.Current = activity;
                // onCreate always gets a null bundle here. An activity re-created after its
                // process was killed therefore gets none of the saved instance state that Android
                // would hand back to it.
                activity.PerformCreate(null);
            });
            Looper.MainLooper.Post(() => _activity.PerformStart());
            Looper.MainLooper.Post(() => _activity.PerformResume());
            _state = AppState.Resumed;
        }

        /// <summary>An intent aimed at the app's activity: handed to the running one, or it starts the app.</summary>
        void DeliverIntent(Intent intent)
        {
            if (_state == AppState.NotRunning || _activity == null || _activity.IsFinishing || Android.OS.Process.Killed)
            {
                StartActivity(intent);
                return;
            }
            var activity = _activity;
            // The resumed activity gets the intent with no onPause before it and no onResume after
            // it. Android never delivers a new intent to an activity in the resumed state.
            Looper.MainLooper.Post(() => activity.PerformNewIntent(intent));
            if (_state == AppState.Stopped)
            {
                Looper.MainLooper.Post(() => activity.PerformRestart());
                Looper.MainLooper.Post(() => activity.PerformStart());
                Looper.MainLooper.Post(() => activity.PerformResume());
                _state = AppState.Resumed;
            }
        }

        static Type FindLauncherActivity()
        {
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                var name = Path.GetFileNameWithoutExtension(file);
                if (name.StartsWith("System.") || name.StartsWith("Microsoft.") || name.StartsWith("Xamarin.") || name.StartsWith("xunit"))
                    continue;
                Assembly assembly;
                try { assembly = Assembly.Load(AssemblyName.GetAssemblyName(file)); }
                catch (Exception) { continue; }
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                foreach (var type in types)
                {
                    var attribute = type.GetCustomAttribute<ActivityAttribute>();
                    if (attribute != null && attribute.MainLauncher && typeof(Activity).IsAssignableFrom(type))
                        return type;
                }
            }
            throw new DeviceException("no activity is marked MainLauncher = true");
        }

        string Pause()
        {
            if (_state != AppState.Resumed)
                return "the app is not in front";
            var activity = _activity;
            Looper.MainLooper.Post(() => activity.PerformPause());
            Looper.MainLooper.Post(() => activity.PerformStop());
            _state = AppState.Stopped;
            return null;
        }

        string Resume()
        {
            if (_state == AppState.NotRunning || Android.OS.Process.Killed)
            {
                StartActivity(new Intent(Intent.ActionMain));
                return null;
            }
            if (_state == AppState.Resumed)
                return "the app is already in front";
            var activity = _activity;
            Looper.MainLooper.Post(() => activity.PerformRestart());
            Looper.MainLooper.Post(() => activity.PerformStart());
            Looper.MainLooper.Post(() => activity.PerformResume());
            _state = AppState.Resumed;
            return null;
        }

        /// <summary>The app is sent to the background, its process killed, and it is launched again.</summary>
        void Restart()
        {
            // Close runs pause, stop and destroy before the kill. On Android, a process killed in
            // the background gets no onDestroy, so destroy-time code runs here that would not run
            // on a phone.
            Close();
            Android.OS.Process.Killed = true;
            Looper.MainLooper?.Quit();
            AndroidPlatform.Dialogs.Clear();
            lock (AlertDialog.Shown)
                AlertDialog.Shown.Clear();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            StartActivity(new Intent(Intent.ActionMain));
        }

        /// <summary>Takes the activity through pause, stop and destroy (the properties are saved on stop).</summary>
        void Close()
        {
            if (_state == AppState.NotRunning || Android.OS.Process.Killed)
            {
                _state = AppState.NotRunning;
                return;
            }
            var activity = _activity;
            if (_state == AppState.Resumed)
            {
                Looper.MainLooper.Post(() => activity.PerformPause());
                Looper.MainLooper.Post(() => activity.PerformStop());
            }
            Looper.MainLooper.Post(() => activity.PerformDestroy());
            _state = AppState.NotRunning;
            WaitForIdle();
        }

        string Back()
        {
            if (_state != AppState.Resumed)
                return "the app is not in front";
            OnMain<string>(() => { _activity.OnBackPressed(); return null; });
            WaitForIdle();
            if (_activity.IsFinishing)
                Close();
            return null;
        }

        /// <summary>Checks after each command whether the app finished its activity or killed its process.</summary>
        void CheckClosed()
        {
            if (Android.OS.Process.Killed)
                _state = AppState.NotRunning;
            else if (_state != AppState.NotRunning && _activity != null && _activity.IsFinishing)
                Close();
        }

        #endregion

        #region touches

        string Answer(string text)
        {
            OpenDialog dialog;
            lock (AndroidPlatform.Dialogs)
                dialog = AndroidPlatform.Dialogs.LastOrDefault();
            if (dialog != null)
            {
                dialog.Answer(text);
                return null;
            }
            AlertDialog native;
            lock (AlertDialog.Shown)
                native = AlertDialog.Shown.LastOrDefault();
            if (native != null)
            {
                native.Click(text);
                return null;
            }
            return "no dialog is open";
        }

        string Scan(string text)
        {
            var scanner = ZXing.Net.Mobile.Forms.ZXingScannerView.Current;
            if (scanner == null || !OnMain(() => _printer.IsShown(scanner)))
                return "no scanner is on screen";
            var result = new ZXing.Result(text, null, null, ZXing.BarcodeFormat.QR_CODE);
            var delivered = Task.Run(() => scanner.RaiseScanResult(result)).Result;
            return delivered ? null : "the scanner is not scanning";
        }

        /// <summary>A Firebase message: title=..., body=..., every other KEY=VALUE goes in its data.</summary>
        string Push(string rest)
        {
            string title = null, body = null;
            var data = new Dictionary<string, string>();
            foreach (var token in Tokens(rest))
            {
                var eq = token.IndexOf('=');
                if (eq <= 0)
                    throw new DeviceException("push takes KEY=VALUE pairs");
                var key = token.Substring(0, eq);
                var value = token.Substring(eq + 1);
                if (key == "title")
                    title = value;
                else if (key == "body")
                    body = value;
                else
                    data[key] = value;
            }
            var message = new Firebase.Messaging.RemoteMessage("device", title, body, data);
            try
            {
                Task.Run(() => Firebase.Messaging.FirebaseMessagingService.Deliver(message)).Wait();
            }
            catch (AggregateException ex)
            {
                return "the app's messaging service failed: " + ex.InnerException?.GetBaseException().Message;
            }
            return null;
        }

        string TapNotification(string n)
        {
            if (!int.TryParse(n, out var index))
                throw new DeviceException("notification N takes a number");
            PostedNotification posted;
            lock (NotificationManager.Posted)
            {
                if (index < 1 || index > NotificationManager.Posted.Count)
                    return "no notification " + index;
                posted = NotificationManager.Posted[index - 1];
                if (posted.Notification.AutoCancel)
                    NotificationManager.Posted.Remove(posted);
            }
            posted.Notification.ContentIntent?.Send();
            return null;
        }

        #endregion

        #region screen

        /// <summary>The screen as text (see ScreenPrinter), with what the phone shows around the app.</summary>
        public string Screen()
        {
            CheckClosed();
            var lines = new List<string>();
            if (_state == AppState.NotRunning)
                lines.Add("(app closed)");
            else if (_state == AppState.Stopped)
                lines.Add("(app in background)");
            else
                lines.Add(OnMain(() => _printer.Print()));

            lock (AndroidPlatform.Dialogs)
                foreach (var dialog in AndroidPlatform.Dialogs)
                    lines.Add(ScreenPrinter.Describe(dialog));
            lock (AlertDialog.Shown)
                foreach (var dialog in AlertDialog.Shown)
                    lines.Add("alert \"" + dialog.Title + "\": " + dialog.Message + (dialog.PositiveText != null ? " [" + dialog.PositiveText + "]" : ""));

            var loading = Acr.UserDialogs.UserDialogs.LoadingTitle;
            if (loading != null)
                lines.Add("loading" + (loading.Length > 0 ? ": " + loading : ""));
            var toasts = Acr.UserDialogs.UserDialogs.Toasts;
            for (; _printedToasts < toasts.Count; _printedToasts++)
                lines.Add("toast: " + toasts[_printedToasts]);
            var shares = Plugin.Share.CrossShare.SharedMessages;
            for (; _printedShares < shares.Count; _printedShares++)
                lines.Add("shared \"" + shares[_printedShares].Title + "\": " + shares[_printedShares].Text);

            lock (NotificationManager.Posted)
                for (int i = 0; i < NotificationManager.Posted.Count; i++)
                {
                    var notification = NotificationManager.Posted[i].Notification;
                    lines.Add("notification " + (i + 1) + ": " + notification.Title + " - " + notification.Text);
                }
            lock (Activity.StartedActivities)
            {
                foreach (var intent in Activity.StartedActivities)
                    lines.Add("opened: " + intent);
                Activity.StartedActivities.Clear();
            }
            var looper = Looper.MainLooper;
            if (looper != null)
            {
                lock (looper.Errors)
                {
                    for (; _printedErrors < looper.Errors.Count; _printedErrors++)
                    {
                        // On a phone the app would die of it, and App Center would keep the report.
                        Microsoft.AppCenter.Crashes.Crashes.SaveCrash(looper.Errors[_printedErrors]);
                        lines.Add("error: " + Describe(looper.Errors[_printedErrors]));
                    }
                }
            }
            return string.Join("\n", lines.Where(l => !string.IsNullOrEmpty(l))) + "\n";
        }

        /// <summary>
        /// Waits until the main thread has nothing due, no loader is shown and no web request is
        /// running, for a short settle time in a row; gives up after IdleTimeout.
        /// </summary>
        public void WaitForIdle()
        {
            var looper = Looper.MainLooper;
            if (looper == null)
                return;
            var watch = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            while (watch.Elapsed < IdleTimeout)
            {
                var next = looper.NextDue;
                bool busy = !looper.IsIdle
                    || (next.HasValue && next.Value < TimeSpan.FromSeconds(1))
                    || (Acr.UserDialogs.UserDialogs.LoadingTitle != null && !Android.OS.Process.Killed)
                    || HttpMonitor.Running > 0
                    || ThreadPool.PendingWorkItemCount > 0;
                if (busy)
                    quiet.Restart();
                else if (quiet.ElapsedMilliseconds >= 300)
                    return;
                Thread.Sleep(10);
            }
        }

        #endregion

        /// <summary>An app crash as one line: type, message and the method that threw.</summary>
        static string Describe(Exception error)
        {
            var root = error.GetBaseException();
            var frame = new System.Diagnostics.StackTrace(root).GetFrames()?.FirstOrDefault(f => f.GetMethod() != null);
            var method = frame?.GetMethod();
            return root.GetType().Name + ": " + root.Message + (method == null ? "" : " (at " + method.DeclaringType?.FullName + "." + method.Name + ")");
        }

        T OnMain<T>(Func<T> func)
        {
            var looper = Looper.MainLooper;
            if (looper == null || _state == AppState.NotRunning)
                throw new DeviceException("the app is not running");
            T result = default;
            try
            {
                looper.Send(() => result = func());
            }
            catch (AggregateException ex) when (ex.InnerException is DeviceException device)
            {
                throw device;
            }
            catch (AggregateException ex)
            {
                // The failure is recorded, and the app keeps running for the next command. On
                // Android, an uncaught exception on the main thread ends the app's process.
                lock (looper.Errors)
                    looper.Errors.Add(ex.InnerException);
            }
            return result;
        }

        public void Dispose()
        {
            Close();
            Android.OS.Process.Killed = true;
            Looper.MainLooper?.Quit();
            Console.SetOut(_console);
            _logcat.Dispose();
        }

        #region parsing

        static (string first, string rest) Split(string text)
        {
            text = text.Trim();
            if (text.StartsWith("\""))
            {
                var end = text.IndexOf('"', 1);
                if (end > 0)
                    return (text.Substring(1, end - 1), text.Substring(end + 1).Trim());
            }
            var space = text.IndexOf(' ');
            return space < 0 ? (text, string.Empty) : (text.Substring(0, space), text.Substring(space + 1).Trim());
        }

        static string Unquote(string text)
        {
            text = text.Trim();
            return text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;
        }

        static string Require(string text, string usage)
        {
            if (string.IsNullOrWhiteSpace(text))
                throw new DeviceException("usage: " + usage);
            return text;
        }

        /// <summary>Space-separated tokens; a double-quoted part may hold spaces (KEY="two words").</summary>
        static IEnumerable<string> Tokens(string text)
        {
            var current = new System.Text.StringBuilder();
            bool quoted = false, any = false;
            foreach (var c in text)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (c == ' ' && !quoted)
                {
                    if (any)
                        yield return current.ToString();
                    current.Clear();
                    any = false;
                }
                else
                {
                    current.Append(c);
                    any = true;
                }
            }
            if (any)
                yield return current.ToString();
        }

        #endregion
    }

    /// <summary>A command the device cannot carry out; its message is printed above the screen.</summary>
    public class DeviceException : Exception
    {
        public DeviceException(string message) : base(message)
        {
        }
    }

    /// <summary>Counts the web requests in flight (HttpClient's diagnostic events).</summary>
    static class HttpMonitor
    {
        static int _running;
        static bool _started;

        public static int Running => Volatile.Read(ref _running);

        public static void Start()
        {
            if (_started)
                return;
            _started = true;
            DiagnosticListener.AllListeners.Subscribe(new ListenerObserver());
        }

        class ListenerObserver : IObserver<DiagnosticListener>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new EventObserver(), name => true);
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }

        class EventObserver : IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(KeyValuePair<string, object> value)
            {
                if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                    Interlocked.Increment(ref _running);
                else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
                    Interlocked.Decrement(ref _running);
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }
    }
}
