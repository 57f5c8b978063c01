/*
 * Request to save a comment on a reservation, naming the comment id, description, text and
 * employee.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingsSaveComment
{
    public class BookingSaveCommentRequest
    {
        public string ReservationId { get; set; }
        public string Id { get; set; }
        public string Description { get; set; }
        public string Comment { get; set; }
        public string EmployeeId { get; set; }


    }
}
