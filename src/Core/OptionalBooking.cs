namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Default of the OptionalBooking setting: optional bookings are shown.
    /// </summary>
    public enum OptionalBooking
    {
        OPTIONAL = ShowOptionalBooking.Yes
    }
}
