/*
 * Task filter by link kind, with explicit values that stay fixed if members are reordered.
 */
namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    public enum TaskLinkFilter
    {
        All = 0,
        Bookings = 1,
        Rentals = 2,
        Others = 3
    }
}
