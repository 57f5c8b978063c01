/*
 * Sends Android analytics events and crash context to Firebase and is registered with the
 * Xamarin.Forms dependency service as the IAnalyticsService implementation. Every Track overload
 * funnels into the dictionary overload, which logs an event named after the enum member and packs
 * any parameters into a Bundle. AddCustomCrashParameter attaches session details to Crashlytics as
 * custom keys.
 */
using Android.OS;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using System.Collections.Generic;
using Xamarin.Forms;

[assembly: Dependency(typeof(BELLERA.BRIRITRO.TaskFlow.Droid.Anayltics.AnalyticsDroid))]

namespace BELLERA.BRIRITRO.TaskFlow.Droid.Anayltics
{
    public class AnalyticsDroid : IAnalyticsService
    {
        /// <summary>
        /// Each key is set only for a non-empty argument, so a null or empty value skips that key
        /// and does not overwrite a value set by an earlier call.
        /// </summary>
        public void AddCustomCrashParameter(string webServiceURL, string webServiceVersion, string taskFlowVersion, string webShopId, string username, string fullName)
        {
            if (!string.IsNullOrEmpty(webServiceURL))
                Firebase.Crashlytics.FirebaseCrashlytics.Instance.SetCustomKey("webservice_url", webServiceURL);
            if (!string.IsNullOrEmpty(webServiceVersion))
                Firebase.Crashlytics.FirebaseCrashlytics.Instance.SetCustomKey("webservice_version", webServiceVersion);
            if (!string.IsNullOrEmpty(taskFlowVersion))
                Firebase.Crashlytics.FirebaseCrashlytics.Instance.SetCustomKey("taskflow_version", taskFlowVersion);
            if (!string.IsNullOrEmpty(webShopId))
                Firebase.Crashlytics.FirebaseCrashlytics.Instance.SetCustomKey("webshop_id", webShopId);
            if (!string.IsNullOrEmpty(username))
                Firebase.Crashlytics.FirebaseCrashlytics.Instance.SetCustomKey("username", username);
            if (!string.IsNullOrEmpty(fullName))
                Firebase.Crashlytics.FirebaseCrashlytics.Instance.SetCustomKey("fullname", fullName);
        }
        public void Track(EnumAnalytics eventId)
        {
            Track(eventId, null, null);
        }
        public void Track(EnumAnalytics eventId, string paramName, string value)
        {
            Dictionary<string, string> parameters = null;

            // A null or empty paramName drops the pair entirely, even when value is set, and the
            // event is logged with no Bundle.
            if (!string.IsNullOrEmpty(paramName))
            {
                parameters = new Dictionary<string, string>
                {
                    { paramName, value }

                };
            }

            Track(eventId, parameters);
        }
        public void Track(EnumAnalytics eventId, string eventType)
        {
            Dictionary<string, string>  parameters = null;

            // The event name doubles as the parameter key; for example, eventType "x" with eventId
            // E gives the single pair E = x.
            if (!string.IsNullOrEmpty(eventType))
            {
                parameters = new Dictionary<string, string>
                {

                    { eventId.ToString(), eventType }
                };
            }
            Track(eventId, parameters);
        }

        public void Track(EnumAnalytics eventId, IDictionary<string, string> parameters)
        {
            // The Firebase instance is taken from the Xamarin.Forms Forms.Context rather than from
            // a passed-in context.
            var analyticsInstance = Firebase.Analytics.FirebaseAnalytics.GetInstance(Forms.Context);
            // Null parameters log the event with a null Bundle, meaning no parameters.
            if (parameters == null)
            {
                analyticsInstance.LogEvent(eventId.ToString(), null);
            }
            else
            {
                var bundle = new Bundle();
                // Every pair writes the same item_id and item_name keys, so with several
                // parameters the Bundle holds only the last pair enumerated; the single-pair
                // overloads are not affected.
                foreach (var param in parameters)
                {
                    bundle.PutString("item_id", param.Key);
                    bundle.PutString("item_name", param.Value);
                }
                analyticsInstance.LogEvent(eventId.ToString(), bundle);
            }
        }
    }
}
