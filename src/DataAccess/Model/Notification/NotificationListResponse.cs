/*
 * Response model that adds a list of EmployeeNotification entries to the fields inherited from
 * CommonResponse; the constructor leaves that list null.
 */
using System.Collections.Generic;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Notification
{
    public class NotificationListResponse : CommonResponse
    {
        public List<EmployeeNotification> EmployeeNotifications { get; set; }

        public NotificationListResponse()
        {
        }
    }
}
