using System.ComponentModel;

namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Task status numbers of a notification; the description is the text shown.
    /// </summary>
    public enum TaskBriritroStatus
    {
        [Description("To do")]
        ToDo = 0,
        [Description("Confirmed")]
        Confirmed = 1,
        [Description("Refused")]
        Refused = 2,
        [Description("Completed")]
        Completed = 3
    }
}
