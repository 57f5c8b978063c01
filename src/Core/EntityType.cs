namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Entity a push notification opens, as the NotificationType number of the push.
    /// </summary>
    public enum EntityType
    {
        Task = NotificationType.Task,
        Booking = NotificationType.Reservation
    }
}
