/*
 * Contract the shared code uses to send usage events keyed by EnumAnalytics and to attach context
 * values to crash reports.
 */
using System.Collections.Generic;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;

namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Analytics and crash report service of the platform.
    /// </summary>
    public interface IAnalyticsService
    {
        /// <summary>
        /// username and fullName may be omitted, in which case they default to null.
        /// </summary>
        void AddCustomCrashParameter(string webServiceURL, string webServiceVersion, string taskFlowVersion, string webShopId, string username = null, string fullName = null);
        void Track(EnumAnalytics eventId);
        /// <summary>
        /// The overloads differ only in how much extra detail travels with the event.
        /// </summary>
        void Track(EnumAnalytics eventId, string eventType);
        void Track(EnumAnalytics eventId, string paramName, string value);
        void Track(EnumAnalytics eventId, IDictionary<string, string> parameters);
    }
}
