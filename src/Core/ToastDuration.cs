namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Toast display time in seconds.
    /// </summary>
    public enum ToastDuration
    {
        Short = 2,
        Long = 4
    }

    /// <summary>
    /// Toast display time in seconds.
    /// </summary>
    public enum ToastNotifyDuration
    {
        Short = ToastDuration.Short,
        Long = ToastDuration.Long
    }

    /// <summary>
    /// Kind of toast; every kind is shown for the short time.
    /// </summary>
    public enum ToastAs
    {
        Error
    }
}
