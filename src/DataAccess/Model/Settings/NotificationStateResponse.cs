using System.Collections.Generic;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Settings
{
    /// <summary>
    /// Change the state(enable or disable) response
    /// </summary>
    public class NotificationStateResponse : CommonResponse
    {
        /// <summary>
        /// This carries the notification types returned after a state change. Result reports
        /// whether the change was applied.
        /// </summary>
        public List<Core.NotificationType> NotificationTypes { get; set; }
        public bool Result { get; set; }
    }
}
