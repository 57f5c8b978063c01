/*
 * Assignment filter with Both as the zero default, then Assigned and UnAssigned.
 */
namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    public enum AssigneType
    {
        Both = 0,
        Assigned = 1,
        UnAssigned = 2
    }
}
