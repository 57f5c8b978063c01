/*
 * Holds the paging options for task queries: page index, page size and a sorting flag.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    public partial class Paging
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public bool Sorting { get; set; }
    }
}
