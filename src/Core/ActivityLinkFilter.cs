/*
 * Activity link filter with two values: All is 0 and Linked is 1.
 */
namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    public enum ActivityLinkFilter
    {
        All = 0,
        Linked = 1
    }
}
