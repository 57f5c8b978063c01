// Stand-in for Microsoft.AppCenter and Microsoft.AppCenter.Crashes: nothing is sent anywhere; what the app gives
// them is recorded in static members a test can read. Only the members the app uses.
using System;
using System.Collections.Generic;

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
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorReport
    {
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
        }
    }
}
