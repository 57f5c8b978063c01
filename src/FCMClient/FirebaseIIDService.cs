/*
 * Older instance-ID service that stores a refreshed Firebase token in App.DeviceToken and logs it,
 * the same way OnNewToken does in AppFirebaseMessagingService.
 */
using Android.App;
using Android.Util;
using Firebase.Iid;
using Firebase.Messaging;
using BELLERA.BRIRITRO.TaskFlow.UI.View;


namespace FCMClient
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class FirebaseIIDService : FirebaseInstanceIdService
    {
        [System.Obsolete]
        public override void OnTokenRefresh()
        {
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            App.DeviceToken = refreshedToken;
            Log.Debug("Taskflow", "Refreshed token: " + refreshedToken);
        }
    }
}
