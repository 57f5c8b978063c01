namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Check box value of the task link and my-tasks filters; 1 is checked.
    /// </summary>
    public enum Availability
    {
        ALL = 1
    }
}
