namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Notification sub types.
    /// </summary>
    public enum EnumNotificationType
    {
        ENTITYDELETED = 2,
        IpadOrder = 6
    }
}
