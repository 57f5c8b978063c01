/*
 * Request for the booking overview: a time range given as strings and whether optional
 * reservations are included.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Booking
{
    public class BookingOverviewRequest
    {
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public bool IncludeOptionalReservation { get; set; }
    }
}
