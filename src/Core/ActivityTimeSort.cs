/*
 * Two time orders for activities: Newest is 0 and Oldest is 1.
 */
namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    public enum ActivityTimeSort
    {
        Newest,
        Oldest
    }
}
