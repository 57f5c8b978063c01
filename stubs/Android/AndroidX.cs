// Stand-in for AndroidX.Core (ActivityCompat, NotificationCompat, NotificationManagerCompat,
// FileProvider): notifications go to the device's notification shade, permission requests are
// answered by the device user (granted).
using System.Linq;
using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            // Every permission is answered Granted without a prompt, and the result is posted to
            // the main looper instead of waiting for the user.
            var results = permissions.Select(p => Android.Content.PM.Permission.Granted).ToArray();
            Android.OS.Looper.MainLooper.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }

    public static class NotificationCompat
    {
        public class Builder
        {
            readonly Notification _notification = new Notification();

            public Builder(Context context, string channelId)
            {
                _notification.ChannelId = channelId;
            }

            public Builder SetColor(int argb)
            {
                _notification.Color = argb;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                _notification.SmallIcon = icon;
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                _notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _notification.Text = text;
                return this;
            }

            /// <summary>
            /// The vibrate pattern, the sound and the defaults are ignored by this builder.
            /// </summary>
            public Builder SetVibrate(long[] pattern) => this;

            public Builder SetSound(Android.Net.Uri sound) => this;

            public Builder SetDefaults(int defaults) => this;

            public Builder SetAutoCancel(bool autoCancel)
            {
                _notification.AutoCancel = autoCancel;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                _notification.ContentIntent = intent;
                return this;
            }

            public Notification Build() => _notification;
        }
    }

    public class NotificationManagerCompat
    {
        readonly NotificationManager _manager = new NotificationManager();

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        public void Notify(int id, Notification notification) => _manager.Notify(id, notification);
    }
}

namespace AndroidX.Core.Content
{
    public static class FileProvider
    {
        /// <summary>
        /// As on a phone: the manifest's provider of this authority names its paths resource; a file under one of
        /// its external-path roots gets content://authority/name/path-below-the-root, any other file is refused.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            System.Xml.Linq.XNamespace android = "http://schemas.android.com/apk/res/android";
            var provider = System.Xml.Linq.XDocument.Load(Application.ManifestFile).Descendants("provider")
                .FirstOrDefault(p => (string)p.Attribute(android + "authorities") == authority);
            var paths = (string)provider?.Elements("meta-data")
                .FirstOrDefault(m => (string)m.Attribute(android + "name") == "android.support.FILE_PROVIDER_PATHS")?.Attribute(android + "resource");
            if (paths == null)
                throw new System.ArgumentException("Missing android.support.FILE_PROVIDER_PATHS meta-data");
            var resource = System.IO.Path.Combine(Application.ResourcesDirectory, "xml", paths.Replace("@xml/", "") + ".xml");
            foreach (var path in System.Xml.Linq.XDocument.Load(resource).Root.Elements("external-path"))
            {
                // Only external-path roots are searched; files-path, cache-path and the other
                // roots that FileProvider supports are refused here.
                var root = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, (string)path.Attribute("path") ?? "").TrimEnd('/') + "/";
                if (file.AbsolutePath.StartsWith(root))
                    return Android.Net.Uri.Parse($"content://{authority}/{(string)path.Attribute("name")}/{file.AbsolutePath.Substring(root.Length)}");
            }
            throw new System.ArgumentException("Failed to find configured root that contains " + file.AbsolutePath);
        }
    }
}
