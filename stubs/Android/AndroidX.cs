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
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            return Android.Net.Uri.Parse("content://" + authority + "/" + file.AbsolutePath.TrimStart('/'));
        }
    }
}
