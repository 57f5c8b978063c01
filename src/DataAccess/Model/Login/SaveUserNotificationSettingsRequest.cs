/*
 * Saves an employee's chosen notification types as integer codes.
 */
using System.Collections.Generic;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login
{
    public class SaveUserNotificationSettingsRequest
    {
        public string EmployeeId { get; set; }
        public List<int> NotificationTypes { get; set; }
    }
}
