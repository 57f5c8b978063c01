/*
 * Page index, page size and an untyped Sorting value for paging a list.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingDetails
{
    public class Paging
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public object Sorting { get; set; }
    }
}
