using System.ComponentModel;

namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Notification categories; the number is the one the notification settings and pushes use,
    /// the description the type text of a notification from the service.
    /// </summary>
    public enum NotificationType
    {
        [Description("TaskNotification")]
        Task = 0,
        [Description("TaskAttachmentNotification")]
        TaskAttachment = 1,
        [Description("ReservationNotification")]
        Reservation = 2,
        [Description("ReservationAttachmentNotification")]
        ReservationAttachment = 3
    }
}
