// Stand-in for Google Play services (Android.Gms.Common, Android.Gms.Tasks): the device has Play
// services; a Task is an already finished result whose listeners run on the main thread.
using System;

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    public class GoogleApiAvailability
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>
        /// Always returns Success, whatever the context. The real GoogleApiAvailability checks the
        /// device's Play services and can return other codes.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Android.Content.Context context) => ConnectionResult.Success;

        public bool IsUserResolvableError(int errorCode) => errorCode == ConnectionResult.ServiceMissing;

        public string GetErrorString(int errorCode) => errorCode == ConnectionResult.Success ? "SUCCESS" : "SERVICE_MISSING";
    }
}

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }

    public class Task : Java.Lang.Object
    {
        readonly Java.Lang.Object _result;

        public Task(Java.Lang.Object result, Exception exception = null)
        {
            _result = result;
            Exception = exception;
        }

        public bool IsSuccessful => Exception == null;

        public Exception Exception { get; }

        public Java.Lang.Object GetResult(Java.Lang.Class type) => _result;

        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            var looper = Android.OS.Looper.MainLooper;
            if (looper != null)
                looper.Post(() => listener.OnComplete(this));
            else
                listener.OnComplete(this);
            return this;
        }
    }
}
