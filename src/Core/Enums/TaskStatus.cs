namespace BELLERA.BRIRITRO.TaskFlow.Core.Enums
{
    /// <summary>
    /// Task status numbers as the service sends them.
    /// </summary>
    public enum TaskStatus
    {
        Completed = 3
    }
}
