// Stand-in for Mono.Android (Android.App): activities, the application context, dialogs,
// notifications and the attributes that name the launcher activity and services.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    /// <summary>
    /// The app's process-wide context. The device sets <see cref="DataDirectory"/> (the phone's
    /// storage for this app) and <see cref="ResourcesDirectory"/> (the app's Android resources).
    /// </summary>
    public class Application : ContextWrapper
    {
        /// <summary>The device's data folder: settings, files, "sdcard" and firestore.json live here.</summary>
        public static string DataDirectory { get; set; } = System.IO.Path.Combine(
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), ".taskflow-device");

        /// <summary>The app's Resources folder (layout, xml, drawable...).</summary>
        public static string ResourcesDirectory { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "Droid", "Resources");

        /// <summary>The app's AndroidManifest.xml (package name, version name and code).</summary>
        public static string ManifestFile { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "Droid", "Properties", "AndroidManifest.xml");

        public static Context Context { get; } = new Application();
    }

    public class Service : ContextWrapper
    {
    }

    public class Activity : ContextWrapper
    {
        /// <summary>The activity the device shows; the device starts it and its lifecycle.</summary>
        public static Activity Current { get; set; }

        /// <summary>Activities started by the app that the device does not host (settings screens, installers).</summary>
        public static List<Intent> StartedActivities { get; } = new List<Intent>();

        public Intent Intent { get; set; }

        public Window Window { get; } = new Window();

        public Application Application => (Application)Android.App.Application.Context;

        public bool IsFinishing { get; private set; }

        /// <summary>The view that has the keyboard focus; this device has no native views.</summary>
        public View CurrentFocus => null;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }

        public void Finish()
        {
            IsFinishing = true;
        }

        public void FinishAffinity()
        {
            Finish();
        }

        // Entry points the device uses to drive the lifecycle.
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void PerformStart() => OnStart();
        public void PerformRestart() => OnRestart();
        public void PerformResume() => OnResume();
        public void PerformPause() => OnPause();
        public void PerformStop() => OnStop();
        public void PerformDestroy() => OnDestroy();
        public void PerformNewIntent(Intent intent) => OnNewIntent(intent);
    }

    public enum NotificationImportance
    {
        Default = 3,
        High = 4,
    }

    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2,
        Lights = 4,
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 1073741824,
        UpdateCurrent = 134217728,
        Immutable = 67108864,
    }

    public class NotificationChannel : Java.Lang.Object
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
        public string Description { get; set; }
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public int SmallIcon { get; set; }
        public int Color { get; set; }
        public bool AutoCancel { get; set; }
        public PendingIntent ContentIntent { get; set; }
    }

    /// <summary>A posted notification as the device shows it.</summary>
    public class PostedNotification
    {
        public int Id { get; set; }
        public Notification Notification { get; set; }
    }

    /// <summary>The notification shade: channels and posted notifications, kept for the device.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        public static List<NotificationChannel> Channels { get; } = new List<NotificationChannel>();

        public static List<PostedNotification> Posted { get; } = new List<PostedNotification>();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (Channels)
            {
                Channels.RemoveAll(c => c.Id == channel.Id);
                Channels.Add(channel);
            }
        }

        public void Notify(int id, Notification notification)
        {
            lock (Posted)
            {
                Posted.RemoveAll(p => p.Id == id);
                Posted.Add(new PostedNotification { Id = id, Notification = notification });
            }
        }

        public void Cancel(int id)
        {
            lock (Posted)
                Posted.RemoveAll(p => p.Id == id);
        }
    }

    /// <summary>An intent to deliver to an activity when the user taps what holds it.</summary>
    public class PendingIntent : Java.Lang.Object
    {
        bool _sent;

        PendingIntent(Intent intent, PendingIntentFlags flags)
        {
            Intent = intent;
            Flags = flags;
        }

        public Intent Intent { get; }

        public PendingIntentFlags Flags { get; }

        static readonly Dictionary<(int, Type, string), PendingIntent> Active = new Dictionary<(int, Type, string), PendingIntent>();

        /// <summary>
        /// The system keeps one PendingIntent per request code and intent (extras aside): asked again, it hands back
        /// the one it holds, with the extras that one was made with, until a OneShot one has fired.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (Active)
            {
                var key = (requestCode, intent.Component, intent.Action);
                if (Active.TryGetValue(key, out var existing) && !existing._sent)
                    return existing;
                return Active[key] = new PendingIntent(intent, flags);
            }
        }

        /// <summary>Delivers the intent; a OneShot intent fires once.</summary>
        public void Send()
        {
            if (_sent && Flags.HasFlag(PendingIntentFlags.OneShot))
                return;
            _sent = true;
            Context.StartActivityHandler?.Invoke(Intent);
        }
    }

    /// <summary>A native dialog; the device shows the open ones.</summary>
    public class AlertDialog : Java.Lang.Object
    {
        public static List<AlertDialog> Shown { get; } = new List<AlertDialog>();

        public string Title { get; private set; }
        public string Message { get; private set; }
        public string PositiveText { get; private set; }
        public EventHandler<DialogClickEventArgs> PositiveHandler { get; private set; }

        public void Show()
        {
            lock (Shown)
                Shown.Add(this);
        }

        /// <summary>The user presses a button (or dismisses the dialog when the text is none of them).</summary>
        public void Click(string text)
        {
            lock (Shown)
                Shown.Remove(this);
            if (PositiveText != null && string.Equals(text, PositiveText, StringComparison.OrdinalIgnoreCase))
                PositiveHandler?.Invoke(this, new DialogClickEventArgs(-1));
        }

        public class Builder
        {
            readonly AlertDialog _dialog = new AlertDialog();

            public Builder(Context context)
            {
            }

            public Builder SetMessage(string message)
            {
                _dialog.Message = message;
                return this;
            }

            public Builder SetTitle(string title)
            {
                _dialog.Title = title;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.PositiveText = text;
                _dialog.PositiveHandler = handler;
                return this;
            }

            public AlertDialog Create() => _dialog;
        }
    }
}
