/*
 * Flags for including attachment and employee-name data with booking comments, plus a Paging type
 * with page index, page size and untyped sorting.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingComment
{
    public class Includes
    {
        public bool Attachment { get; set; }
        public bool EmployeeName { get; set; }
    }

    /// <summary>
    /// For Paging properties
    /// </summary>
    public class Paging
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public object Sorting { get; set; }
    }
}
