namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    public enum DeviceType
    {
        Android,
        IOS
    }
}
