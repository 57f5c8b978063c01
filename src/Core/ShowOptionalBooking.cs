namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Optional booking filter, stored as its number in OptionalBooking; 0 includes optional
    /// bookings and is the value the filter page resets to.
    /// </summary>
    public enum ShowOptionalBooking
    {
        Yes = 0,
        No = 1,
        DoNothing = Yes
    }
}
