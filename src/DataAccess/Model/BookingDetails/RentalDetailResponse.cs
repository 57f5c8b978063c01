/*
 * Response carrying one Rental in Result, along with the shared CommonResponse fields.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingDetails
{
    public class RentalDetailResponse : Common.CommonResponse
    {
        public Rental Result { get; set; }
    }

}
