/*
 * Identifies a booking comment by its own Id, its ReservationId and an EmployeeId.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingComment
{
    public class BookingCommentRequest
    {
        public string Id { get; set; }
        public string ReservationId { get; set; }
        public string EmployeeId { get; set; }
    }

}
