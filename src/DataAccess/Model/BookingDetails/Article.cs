/*
 * Code, name and description of an article, as used by ReservationArticleSale.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingDetails
{
    public class Article
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
    }
}
