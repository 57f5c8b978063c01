using System.ComponentModel;

namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Task status filter, stored as its number. 0 is the value the filter pages reset to.
    /// </summary>
    public enum TaskStatusFilter
    {
        [Description("All")]
        All = 0,
        [Description("All")]
        AllUnassigned = All,
        [Description("Todo")]
        Todo = 1,
        [Description("Completed")]
        Completed = 2,
        [Description("Confirmed")]
        Confirmed = 3,
        [Description("Refused")]
        Refused = 4
    }
}
