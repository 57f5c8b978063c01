/*
 * Response carrying the list of work groups alongside the CommonResponse fields.
 */
using System.Collections.Generic;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    public class GetWorkGroupResponse : CommonResponse
    {
        public IList<WorkGroup> WorkGroups { get; set; }
    }
}
