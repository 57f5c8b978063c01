/*
 * Body for changing a booking's participant count, naming the booking by Id and carrying an
 * EmployeeId.
 */
using Newtonsoft.Json;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Booking
{
    /// <summary>
    /// PBI#78730
    /// </summary>
    public class UpdateBookingParticipantBody
    {
        public string Id { get; set; }
        public int NumberOfParticipants { get; set; }

        public string EmployeeId { get; set; }
    }
}
