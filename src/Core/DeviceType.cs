/*
 * Two device platforms; the members with other casings are aliases of Android or IOS.
 */
namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    public enum DeviceType
    {
        Android,
        IOS,
        ANDROID = Android,
        iOS = IOS,
        Ios = IOS
    }
}
