namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Task time sort, stored as its number. 0 is the value the filter pages reset to.
    /// </summary>
    public enum TaskTimeSort
    {
        Ascending = 0,
        Descedning = 1,
        OutsideScheduledTime = Ascending
    }
}
