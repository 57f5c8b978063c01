using System.ComponentModel;

namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Events written to the tracing log; the description is the text logged.
    /// </summary>
    public enum TracingEvent
    {
        [Description("Exception")]
        EXCEPTION,
        [Description("Screen Open")]
        SCREEN_OPEN,
        [Description("Screen Close")]
        SCREEN_CLOSE,
        [Description("Service Call Start")]
        SERVICE_CALL_START,
        [Description("Service Call End")]
        SERVICE_CALL_END,
        [Description("Service Call Error")]
        SERVICE_CALL_ERROR,
        [Description("Setting Changed")]
        SETTING_CHANGED,
        [Description("Task Language")]
        TaskLanguage
    }
}
