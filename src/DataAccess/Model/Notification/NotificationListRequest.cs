/*
 * Holds the parameters of a notification-list query: a From/Until window kept as plain strings, an
 * employee id, and four flags choosing which notification kinds to include.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Notification
{
    public class NotificationListRequest
    {
        public string From { get; set; }
        public string Until { get; set; }
        public string EmployeeId { get; set; }
        public bool IncludeTask { get; set; }
        public bool IncludeTaskAttachment { get; set; }
        public bool IncludeReservation { get; set; }
        public bool IncludeReservationAttachment { get; set; }

        public NotificationListRequest()
        {
        }
    }
}
