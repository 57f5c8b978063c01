/*
 * Booking time orders; None and Ascending both alias Newest at value 0.
 */
namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    public enum BookingTimeSort
    {
        Newest,
        Oldest,
        None = Newest,
        Ascending = Newest
    }
}
