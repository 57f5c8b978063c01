/*
 * Holds one employee notification as a flat set of settable properties with no logic, so every
 * value is whatever the caller or deserializer assigns. It links the notification to a task, a
 * task attachment, a reservation or a reservation attachment, and carries their dates, the
 * creator, the customer, and place and infrastructure details. The alias makes WorkType resolve to
 * the Login model type rather than the Task model type of the same name, so both WorkType and
 * TaskWorkType use the Login type.
 */
using System;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using WorkType = BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login.WorkType;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Notification
{
    public class EmployeeNotification
    {
        public string NotificationType { get; set; }
        public string Id { get; set; }
        public string TaskId { get; set; }
        public string TaskAttachmentId { get; set; }
        public string ReservationId { get; set; }
        public string ReservationName { get; set; }
        public string ReservationAttachmentId { get; set; }

        public DateTime TaskCreationDate { get; set; }
        public DateTime NotificationDate { get; set; }
        public DateTime TaskAttachmentCreationDate { get; set; }
        public DateTime ReservationCreationDate { get; set; }
        public DateTime ReservationAttachmentCreationDate { get; set; }
        public DateTime From { get; set; }
        public DateTime Until { get; set; }
        public DateTime Till { get; set; }
        public DateTime ModificationDate { get; set; }
        /// <summary>
        /// IsRead, Status and Type are plain integers, and this class gives no meaning to their
        /// values.
        /// </summary>
        public int IsRead { get; set; }
        public int Status { get; set; }
        public int Type { get; set; }
        public Employee CreatedBy { get; set; }
        public Name CustomerName { get; set; }
        public WorkType WorkType { get; set; }
        public WorkType TaskWorkType { get; set; }
        public string PlaceId { get; set; }
        public string PlaceName { get; set; }
        public string CustomerPictureUri { get; set; }
        public string PlaceDescription { get; set; }
        public string InfrastructureId { get; set; }
        public string InfrastructureName { get; set; }
        public string InfrastructureDescription { get; set; }
        public bool ReservationIsOptional { get; set; }
    }
}
