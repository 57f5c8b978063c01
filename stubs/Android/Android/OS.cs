// Stand-in for Mono.Android (Android.OS): Bundle, Build, Environment, Process, and the main thread
// (Looper) that the device runs; folders live under Android.App.Application.DataDirectory.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    /// <summary>
    /// Holds only string values, while an Android Bundle stores values of many types.
    /// </summary>
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

        public void PutString(string key, string value) => _strings[key] = value;

        public string GetString(string key) => _strings.TryGetValue(key, out var value) ? value : null;

        public override string ToString()
        {
            var parts = new List<string>();
            foreach (var pair in _strings)
                parts.Add(pair.Key + "=" + pair.Value);
            return "Bundle[" + string.Join(", ", parts) + "]";
        }
    }

    public enum BuildVersionCodes
    {
        JellyBeanMr2 = 18,
        Lollipop = 21,
        M = 23,
        O = 26,
        Q = 29,
        R = 30,
    }

    public static class Build
    {
        /// <summary>
        /// Fixed, settable values here; on Android these are read-only and come from the device.
        /// </summary>
        public static string Model { get; set; } = "Console";
        public static string Manufacturer { get; set; } = "TaskFlow device";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.R;
            public static string Release { get; set; } = "11";
        }
    }

    public static class Environment
    {
        public static string DirectoryDownloads = "Download";

        /// <summary>The device's external storage: the folder "sdcard" in the data folder.</summary>
        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                var dir = new Java.IO.File(System.IO.Path.Combine(Android.App.Application.DataDirectory, "sdcard"));
                // This stub creates the folder on each read; Android only returns the path and
                // does not create it.
                dir.Mkdirs();
                return dir;
            }
        }

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var dir = new Java.IO.File(ExternalStorageDirectory, type);
            // Created here, while Android notes that this directory may not exist yet and leaves
            // creating it to the app.
            dir.Mkdirs();
            return dir;
        }
    }

    public interface IBinder
    {
    }

    public static class Process
    {
        /// <summary>Set when the app kills its own process; the device then closes the app.</summary>
        public static bool Killed { get; set; }

        public static int MyPid() => System.Environment.ProcessId;

        public static void KillProcess(int pid)
        {
            // Only the app's own pid has an effect here and the process keeps running: the stub
            // sets Killed and drops the queued main-thread actions, where Android ends the process
            // at once.
            if (pid == MyPid())
            {
                Killed = true;
                Looper.MainLooper?.Clear();
            }
        }
    }

    /// <summary>
    /// The app's main (UI) thread: one thread running a queue of actions in order, with delayed
    /// actions for timers. The device starts it and waits on it.
    /// </summary>
    public sealed class Looper
    {
        readonly object _lock = new object();
        readonly List<(DateTime due, long seq, Action action)> _queue = new List<(DateTime, long, Action)>();
        long _seq;
        bool _running;
        bool _quit;
        Thread _thread;

        public static Looper MainLooper { get; private set; }

        /// <summary>Exceptions thrown by actions on the main thread (the app would crash on a phone).</summary>
        public List<Exception> Errors { get; } = new List<Exception>();

        public Thread Thread => _thread;

        public bool IsCurrentThread => Thread.CurrentThread == _thread;

        /// <summary>Starts a new main thread; it replaces any previous one.</summary>
        public static Looper PrepareMainLooper()
        {
            // Android throws when the main looper is prepared a second time; this stub quits the
            // old one and replaces it.
            MainLooper?.Quit();
            var looper = new Looper();
            looper._thread = new Thread(looper.Loop) { IsBackground = true, Name = "main" };
            MainLooper = looper;
            looper._thread.Start();
            return looper;
        }

        public void Post(Action action) => PostDelayed(action, 0);

        public void PostDelayed(Action action, long delayMillis)
        {
            lock (_lock)
            {
                _queue.Add((DateTime.UtcNow.AddMilliseconds(delayMillis), _seq++, action));
                _queue.Sort((a, b) => a.due != b.due ? a.due.CompareTo(b.due) : a.seq.CompareTo(b.seq));
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>Runs the action on the main thread and waits until it is done.</summary>
        public void Send(Action action)
        {
            if (IsCurrentThread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { action(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                throw new AggregateException(error);
        }

        /// <summary>True when no action is running and none is due now.</summary>
        public bool IsIdle
        {
            get
            {
                lock (_lock)
                    return !_running && (_queue.Count == 0 || _queue[0].due > DateTime.UtcNow);
            }
        }

        /// <summary>Time until the next delayed action, or null when the queue is empty.</summary>
        public TimeSpan? NextDue
        {
            get
            {
                lock (_lock)
                    return _queue.Count == 0 ? (TimeSpan?)null : _queue[0].due - DateTime.UtcNow;
            }
        }

        /// <summary>Raised on the main thread after each action.</summary>
        public event Action ActionDone;

        public void Clear()
        {
            lock (_lock)
                _queue.Clear();
        }

        public void Quit()
        {
            lock (_lock)
            {
                _quit = true;
                _queue.Clear();
                Monitor.PulseAll(_lock);
            }
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            while (true)
            {
                Action action;
                lock (_lock)
                {
                    while (true)
                    {
                        if (_quit)
                            return;
                        if (_queue.Count > 0)
                        {
                            var wait = _queue[0].due - DateTime.UtcNow;
                            if (wait <= TimeSpan.Zero)
                                break;
                            Monitor.Wait(_lock, wait);
                        }
                        else
                        {
                            Monitor.Wait(_lock);
                        }
                    }
                    action = _queue[0].action;
                    _queue.RemoveAt(0);
                    _running = true;
                }
                try
                {
                    action();
                    ActionDone?.Invoke();
                }
                catch (Exception ex)
                {
                    lock (Errors)
                        Errors.Add(ex);
                }
                finally
                {
                    lock (_lock)
                        _running = false;
                }
            }
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper _looper;

            public LooperSynchronizationContext(Looper looper)
            {
                _looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => _looper.Send(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
