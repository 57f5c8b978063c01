/*
 * Two-value enum that marks an item as either a task or a booking.
 */
namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    public enum EBookingorTasks
    {
        ISTASK,
        ISBOOKING
    }
}
