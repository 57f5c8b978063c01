// Stand-in for Microsoft.AppCenter and Microsoft.AppCenter.Crashes: nothing is sent anywhere; what the app gives
// them is recorded in static members a test can read. Crash reports wait in the folder the device names until the
// next start of Crashes, which runs the app's hooks on them. Only the members the app uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.AppCenter
{
    public enum LogLevel
    {
        Verbose
    }

    public static class AppCenter
    {
        public static LogLevel LogLevel { get; set; }

        public static string UserId { get; private set; }

        /// <summary>
        /// The secret and services of the last Start call; null before it.
        /// </summary>
        public static string AppSecret { get; private set; }
        public static Type[] Services { get; private set; }

        public static void SetUserId(string userId)
        {
            UserId = userId;
        }

        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
            Services = services;
            // As the SDK does, the reports are processed after the start, once the app's hooks are in place.
            if (Array.IndexOf(services, typeof(Crashes.Crashes)) >= 0)
                Xamarin.Forms.Device.BeginInvokeOnMainThread(Crashes.Crashes.ProcessPendingReports);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorReport
    {
        public string Id { get; internal set; }

        public string StackTrace { get; internal set; }
    }

    public enum UserConfirmation
    {
        DontSend,
        Send,
        AlwaysSend
    }

    public delegate bool ShouldProcessErrorReportCallback(ErrorReport report);

    public delegate bool ShouldAwaitUserConfirmationCallback();

    public static class Crashes
    {
        static readonly List<UserConfirmation> _confirmations = new List<UserConfirmation>();
        static readonly List<string> _awaiting = new List<string>();
        static readonly List<string> _sent = new List<string>();

        /// <summary>The folder the device keeps crash reports in until the next start; null keeps none.</summary>
        public static string ReportsDirectory { get; set; }

        /// <summary>The ids of the reports sent, oldest first.</summary>
        public static IReadOnlyList<string> SentReports
        {
            get { lock (_sent) return _sent.ToArray(); }
        }

        public static ShouldProcessErrorReportCallback ShouldProcessErrorReport { get; set; }

        public static ShouldAwaitUserConfirmationCallback ShouldAwaitUserConfirmation { get; set; }

        /// <summary>
        /// Every confirmation the app gave, oldest first.
        /// </summary>
        public static IReadOnlyList<UserConfirmation> UserConfirmations
        {
            get { lock (_confirmations) return _confirmations.ToArray(); }
        }

        public static void NotifyUserConfirmation(UserConfirmation confirmation)
        {
            lock (_confirmations) _confirmations.Add(confirmation);
            if (confirmation == UserConfirmation.AlwaysSend && ReportsDirectory != null)
                File.WriteAllText(Path.Combine(ReportsDirectory, "always_send"), "");
            string[] held;
            lock (_awaiting)
            {
                held = _awaiting.ToArray();
                _awaiting.Clear();
            }
            foreach (var file in held)
            {
                if (confirmation == UserConfirmation.DontSend)
                    File.Delete(file);
                else
                    Send(file);
            }
        }

        /// <summary>What the SDK does as the app dies of an unhandled exception: the report waits for the next start.</summary>
        public static void SaveCrash(Exception exception)
        {
            if (ReportsDirectory == null)
                return;
            Directory.CreateDirectory(ReportsDirectory);
            File.WriteAllText(Path.Combine(ReportsDirectory, Guid.NewGuid().ToString("N") + ".crash"), exception.ToString());
        }

        /// <summary>
        /// The reports of earlier crashes: each the app wants processed is sent at once when the user chose
        /// always send or the app awaits no confirmation, otherwise held until NotifyUserConfirmation.
        /// </summary>
        internal static void ProcessPendingReports()
        {
            if (ReportsDirectory == null || !Directory.Exists(ReportsDirectory))
                return;
            List<string> reports;
            lock (_awaiting)
                reports = Directory.GetFiles(ReportsDirectory, "*.crash").Where(f => !_awaiting.Contains(f)).ToList();
            foreach (var file in reports.ToArray())
            {
                var report = new ErrorReport { Id = Path.GetFileNameWithoutExtension(file), StackTrace = File.ReadAllText(file) };
                if (ShouldProcessErrorReport != null && !ShouldProcessErrorReport(report))
                {
                    File.Delete(file);
                    reports.Remove(file);
                }
            }
            if (reports.Count == 0)
                return;
            if (File.Exists(Path.Combine(ReportsDirectory, "always_send")) || ShouldAwaitUserConfirmation == null || !ShouldAwaitUserConfirmation())
            {
                reports.ForEach(Send);
                return;
            }
            lock (_awaiting)
                _awaiting.AddRange(reports);
        }

        static void Send(string file)
        {
            var id = Path.GetFileNameWithoutExtension(file);
            lock (_sent) _sent.Add(id);
            File.Delete(file);
            Console.WriteLine("AppCenterCrashes: sent crash report " + id);
        }
    }
}
