// Stand-in for Mono.Android (Android.Content, .PM, .Res): contexts, intents and the package
// manager, which reads the app's AndroidManifest.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string InputMethodService = "input_method";

        /// <summary>Set by the device: delivers an intent aimed at one of the app's activities.</summary>
        public static Action<Intent> StartActivityHandler { get; set; }

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual string PackageName => Android.Content.PM.PackageManager.Manifest.Package;

        public virtual Android.Content.PM.PackageManager PackageManager { get; } = new Android.Content.PM.PackageManager();

        public virtual Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();

        /// <summary>The app's files folder: "files" in the device's data folder.</summary>
        public virtual Java.IO.File FilesDir
        {
            get
            {
                var dir = new Java.IO.File(Path.Combine(Android.App.Application.DataDirectory, "files"));
                dir.Mkdirs();
                return dir;
            }
        }

        public virtual Android.Content.Res.AssetManager Assets { get; } = new Android.Content.Res.AssetManager();

        /// <summary>
        /// An intent with no component, or any intent when no handler is set, is only added to
        /// Activity.StartedActivities here, where Android would resolve it to an activity or throw
        /// ActivityNotFoundException.
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            if (intent.Component != null && StartActivityHandler != null)
            {
                StartActivityHandler(intent);
                return;
            }
            lock (Android.App.Activity.StartedActivities)
                Android.App.Activity.StartedActivities.Add(intent);
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            if (name == NotificationService)
                return new Android.App.NotificationManager();
            if (name == InputMethodService)
                return new Android.Views.InputMethods.InputMethodManager();
            return null;
        }
    }

    public class ContextWrapper : Context
    {
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        GrantWriteUriPermission = 2,
        GrantPersistableUriPermission = 64,
        NewTask = 268435456,
        ClearTop = 67108864,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionInstallPackage = "android.intent.action.INSTALL_PACKAGE";
        public const string ActionMain = "android.intent.action.MAIN";

        readonly Dictionary<string, string> _extras = new Dictionary<string, string>();

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context context, Type type)
        {
            Component = type;
        }

        public string Action { get; }

        /// <summary>The activity class the intent is aimed at, if any.</summary>
        public Type Component { get; }

        public Android.Net.Uri Data { get; private set; }

        public string Type { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public IReadOnlyDictionary<string, string> Extras => _extras;

        public bool HasExtra(string name) => _extras.ContainsKey(name);

        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var value) ? value : null;

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public override string ToString()
        {
            var target = Component?.Name ?? Action;
            return target + (Data != null ? " " + Data : "") + (_extras.Count > 0 ? " {" + string.Join(", ", _extras.Select(e => e.Key + "=" + e.Value)) + "}" : "");
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public string Label { get; set; }

        public string LoadLabel(PackageManager packageManager) => Label;
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// The device setting "install unknown apps" for this app: allowed, unless the data folder holds a file
        /// named unknown_app_installs_denied.
        /// </summary>
        public static bool PackageInstallsAllowed => !File.Exists(Path.Combine(Android.App.Application.DataDirectory, "unknown_app_installs_denied"));

        public class ManifestInfo
        {
            public string Package { get; set; }
            public string VersionName { get; set; }
            public int VersionCode { get; set; }
            public string Label { get; set; }
        }

        static ManifestInfo _manifest;

        /// <summary>The app's manifest, read from Android.App.Application.ManifestFile.</summary>
        public static ManifestInfo Manifest
        {
            get
            {
                if (_manifest != null)
                    return _manifest;
                var info = new ManifestInfo();
                var file = Android.App.Application.ManifestFile;
                if (file != null && File.Exists(file))
                {
                    XNamespace android = "http://schemas.android.com/apk/res/android";
                    var root = XDocument.Load(file).Root;
                    info.Package = (string)root.Attribute("package");
                    info.VersionName = (string)root.Attribute(android + "versionName");
                    int.TryParse((string)root.Attribute(android + "versionCode"), out var code);
                    info.VersionCode = code;
                    // The label is kept as the raw attribute text, so a resource reference such as
                    // @string/name stays unresolved, whereas Android's LoadLabel resolves it to
                    // the string.
                    info.Label = (string)root.Element("application")?.Attribute(android + "label");
                }
                return _manifest = info;
            }
        }

        public bool CanRequestPackageInstalls() => PackageInstallsAllowed;

        /// <summary>
        /// packageName and flags are ignored: any name gets this app's version, where Android
        /// throws NameNotFoundException for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            return new PackageInfo { PackageName = packageName, VersionName = Manifest.VersionName, VersionCode = Manifest.VersionCode };
        }

        public ApplicationInfo GetApplicationInfo(string packageName, int flags)
        {
            return new ApplicationInfo { Label = Manifest.Label };
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        /// <summary>
        /// Always 0, the value Android returns only for a resource it cannot find, so every lookup
        /// here reads as not found.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage) => 0;
    }

    public class AssetManager : Java.Lang.Object
    {
    }
}
