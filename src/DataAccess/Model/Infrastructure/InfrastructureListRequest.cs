/*
 * Builds the query for infrastructure lists, and the constructor takes every filter at once. It
 * sets ids for infrastructure, address, division and person. IncludesInfra flags choose which
 * related data to return, such as places, division info, images or locations, and PagingInfra
 * gives page index, page size and a sorting flag.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Infrastructure
{
    public class InfrastructureListRequest
    {
        public InfrastructureListRequest(string infrastructureId,
            string addressId,
            string divisionId,
            IncludesInfra includes,
            PagingInfra paging,
            string personId)
        {
            this.InfrastructureId = infrastructureId;
            this.AddressId = addressId;
            this.DivisionId = divisionId;
            this.Includes = includes;
            this.Paging = paging;
            this.PersonId = personId;
        }
        public string InfrastructureId { get; set; }
        public string AddressId { get; set; }
        public string DivisionId { get; set; }
        public IncludesInfra Includes { get; set; }
        public PagingInfra Paging { get; set; }
        public string PersonId { get; set; }
    }
    public class IncludesInfra
    {
        /// <summary>
        /// Backing field for IncludeDivisionInfo, false until set. The setter applies
        /// Convert.ToBoolean to a bool, which returns the same value, so the property behaves like
        /// a plain boolean.
        /// </summary>
        bool _includeDivisionInfo = false;
        public bool IncludePlaces { get; set; }
        public bool IncludeDivisionInfo
        {
            get
            {
                return _includeDivisionInfo;
            }
            set
            {
                _includeDivisionInfo = System.Convert.ToBoolean(value);
            }
        }
        public bool IncludeImage { get; set; }
        public bool IncludeImageUrl { get; set; }
        public bool IncludeLocations { get; set; }
    }

    public class PagingInfra
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public bool Sorting { get; set; }
    }
}
