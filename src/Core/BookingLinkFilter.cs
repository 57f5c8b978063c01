/*
 * Booking link filter; None aliases All at 0, and Linked is 1.
 */
namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    public enum BookingLinkFilter
    {
        All = 0,
        Linked = 1,
        None = All
    }
}
