/*
 * Receives Firebase Cloud Messaging pushes and token refreshes on Android. Each received message
 * is logged and then turned into a system notification. The UI layer is told through
 * MessagingCenter, the message's data entries are copied into an intent that reopens MainActivity,
 * and that intent is wrapped in a one-shot PendingIntent attached to a notification on the
 * MainActivity channel. A refreshed token is stored in App.DeviceToken for the shared UI code to
 * read.
 */
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Util;
using Firebase.Messaging;
using BELLERA.BRIRITRO.TaskFlow.Droid;
using NotificationCompat = AndroidX.Core.App.NotificationCompat;

namespace FCMClient
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class AppFirebaseMessagingService : FirebaseMessagingService
    {
        const string TAG = "MyFirebaseMsgService";
        // A message with only a data part has no notification part, so it gets no title or body.
        public override void OnMessageReceived(RemoteMessage message)
        {
            Log.Debug(TAG, "From: " + message.From);
            var body = message.GetNotification()?.Body;
            Log.Debug(TAG, "Notification Message Body: " + body);
            SendNotification(message);
        }
        public override void OnNewToken(string refreshedToken)
        {
            BELLERA.BRIRITRO.TaskFlow.UI.View.App.DeviceToken = refreshedToken;
            Log.Debug("Taskflow", "Refreshed token: " + refreshedToken);
        }

        void SendNotification(RemoteMessage remoteMessage)
        {
            // Broadcasts to any subscriber of "UpdateNotification" with sender "Android" and
            // argument "1" before the notification is built.
            Xamarin.Forms.MessagingCenter.Send("Android", "UpdateNotification", "1");

            string messageBody = remoteMessage.GetNotification()?.Body;
            // EntityId, NotificationType, SubNotificationType or NotificationId is null when the
            // sender leaves it out.
            remoteMessage.Data.TryGetValue("EntityId", out string EntityId);
            remoteMessage.Data.TryGetValue("NotificationType", out string NotificationType);
            remoteMessage.Data.TryGetValue("SubNotificationType", out string SubNotificationType);
            string messageTitle = remoteMessage.GetNotification()?.Title;
            remoteMessage.Data.TryGetValue("NotificationId", out string NotificationId);

            Intent intent = new Intent(this, typeof(BELLERA.BRIRITRO.TaskFlow.Droid.MainActivity));

            intent.PutExtra("EntityId", EntityId);
            intent.PutExtra("NotificationType", NotificationType);
            intent.PutExtra("SubNotificationType", SubNotificationType);
            // With ClearTop, if MainActivity is already in the task, the activities above it are
            // closed instead of another copy being stacked.
            intent.AddFlags(ActivityFlags.ClearTop);

            // Every data entry is also copied as a string extra, so any of the three keys set
            // above that is present is written again with the same value.
            var keys = remoteMessage.Data.Keys;
            foreach (var key in keys)
            {
                intent.PutExtra(key, remoteMessage.Data[key]);
            }

            // Each notification gets its own request code, so its PendingIntent keeps its own
            // extras; OneShot lets it fire only once.
            var pendingIntent = PendingIntent.GetActivity(this, System.Environment.TickCount, intent, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);
            var notificationManager = NotificationManagerCompat.From(this);
            var builder = new NotificationCompat.Builder(this, BELLERA.BRIRITRO.TaskFlow.Droid.MainActivity.CHANNEL_ID);

            // API 21 and later get the tinted notification icon and accent color; older versions
            // fall back to the app icon.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                builder.SetColor((int)Color.ParseColor("#1097d9"));
                builder.SetSmallIcon(Resource.Drawable.ic_notification);
            }
            else
            {
                builder.SetSmallIcon(Resource.Drawable.Icon);
            }

            // The vibrate pattern lists off and on durations in milliseconds: wait 100, buzz 100,
            // wait 0, buzz 100. AutoCancel removes the notification when it is tapped.
            var notification = builder.SetContentTitle(messageTitle)
                                      .SetContentText(messageBody)
                                      .SetVibrate(new long[] { 100, 100, 0, 100 })
                                      .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                                      .SetDefaults((int)NotificationDefaults.Vibrate)
                                      .SetAutoCancel(true)
                                      .SetContentIntent(pendingIntent)
                                      .Build();
            // The ID is the millisecond part of the current time, 0 to 999; a new notification
            // with an ID that is already showing replaces that one.
            notificationManager.Notify(System.DateTime.Now.Millisecond, notification);
        }
    }
}
