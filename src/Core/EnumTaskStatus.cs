namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Task status numbers as the service sends them; 3 is the completed status.
    /// </summary>
    public enum EnumTaskStatus
    {
        NotStarted = 0,
        ToBeDone = NotStarted,
        Done = 3,
        ToBeConfirmed = Done
    }
}
