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
        // Only messages that carry a notification part can be handled, because the body is read
        // from it and again when the notification is built.
        public override void OnMessageReceived(RemoteMessage message)
        {
            Log.Debug(TAG, "From: " + message.From);
            var body = message.GetNotification().Body;
            Log.Debug(TAG, "Notification Message Body: " + body);
            SendNotification(message);
        }
        public override void OnNewToken(string refreshedToken)
        {
            BELLERA.BRIRITRO.TaskFlow.UI.View.App.DeviceToken = refreshedToken;
            Log.Debug("Taskflow", "Refreshed token: " + refreshedToken);
        }

        // Builds a notification whose tap opens MainActivity with the message's entity and type as
        // extras.
        void SendNotification(RemoteMessage remoteMessage)
        {
            Xamarin.Forms.MessagingCenter.Send("Android", "UpdateNotification", "1");

            string messageBody = remoteMessage.GetNotification().Body;
            // The Data indexer throws if EntityId, NotificationType, SubNotificationType or
            // NotificationId is absent, so the sender must always include all four.
            string EntityId = remoteMessage.Data["EntityId"];
            string NotificationType = remoteMessage.Data["NotificationType"];
            string SubNotificationType = remoteMessage.Data["SubNotificationType"];
            string messageTitle = remoteMessage.GetNotification().Title;
            string NotificationId = remoteMessage.Data["NotificationId"];

            Intent intent = new Intent(this, typeof(BELLERA.BRIRITRO.TaskFlow.Droid.MainActivity));

            intent.PutExtra("EntityId", EntityId);
            intent.PutExtra("NotificationType", NotificationType);
            intent.PutExtra("SubNotificationType", SubNotificationType);
            // ClearTop brings an existing MainActivity forward instead of stacking a new one over
            // it.
            intent.AddFlags(ActivityFlags.ClearTop);

            // Every data pair is copied as an extra, so a data key with the same name replaces the
            // value set above.
            var keys = remoteMessage.Data.Keys;
            foreach (var key in keys)
            {
                intent.PutExtra(key, remoteMessage.Data[key]);
            }

            // All notifications share one request code, so each new PendingIntent can stand in for
            // the previous one; OneShot lets it fire only once.
            var pendingIntent = PendingIntent.GetActivity(this, BELLERA.BRIRITRO.TaskFlow.Droid.MainActivity.NOTIFICATION_ID, intent, PendingIntentFlags.OneShot); 
            var notificationManager = NotificationManagerCompat.From(this);
            var builder = new NotificationCompat.Builder(this, BELLERA.BRIRITRO.TaskFlow.Droid.MainActivity.CHANNEL_ID);

            if ((int)Build.VERSION.SdkInt >= 21)
            {
                builder.SetColor((int)Color.ParseColor("#1097d9"));
                builder.SetSmallIcon(Resource.Drawable.ic_notification);
            }
            else
            {
                builder.SetSmallIcon(Resource.Drawable.Icon);
            }

            var notification = builder.SetContentTitle(messageTitle)
                                      .SetContentText(messageBody)
                                      .SetVibrate(new long[] { 100, 100, 0, 100 })
                                      .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                                      .SetDefaults((int)NotificationDefaults.Vibrate)
                                      .SetAutoCancel(true)
                                      .SetContentIntent(pendingIntent)
                                      .Build();
            // The id is the current millisecond (0 to 999), so two notifications posted in the
            // same millisecond share an id and the later one replaces the earlier.
            notificationManager.Notify(System.DateTime.Now.Millisecond, notification);
        }
    }
}
