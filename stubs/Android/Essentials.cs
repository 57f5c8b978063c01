// Stand-in for Xamarin.Essentials (the served package only throws off a phone): DeviceInfo of this
// device and the Android-only Platform entry points.
using System;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform
    {
        readonly string _name;

        DevicePlatform(string name)
        {
            _name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public override string ToString() => _name ?? string.Empty;
    }

    public static class DeviceInfo
    {
        public static string Model => global::Android.OS.Build.Model;

        public static string Manufacturer => global::Android.OS.Build.Manufacturer;

        public static string VersionString => global::Android.OS.Build.VERSION.Release;

        public static Version Version => Version.TryParse(VersionString.Contains('.') ? VersionString : VersionString + ".0", out var version) ? version : null;

        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public static class Platform
    {
        public static global::Android.App.Activity CurrentActivity { get; private set; }

        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
        {
            CurrentActivity = activity;
        }

        /// <summary>
        /// Does nothing here, whereas Xamarin.Essentials uses this call to complete its pending
        /// permission requests.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
