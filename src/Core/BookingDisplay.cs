/*
 * Booking display modes; All aliases Activity, so both have the value 0.
 */
namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    public enum BookingDisplay
    {
        Activity,
        Customer,
        All = Activity

    }
}
