/*
 * Request body naming, by id, the rental order whose details are wanted.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingDetails
{
    public class RentalDetailRequest
    {
        public string RentalOrderID { get; set; }
    }
}
