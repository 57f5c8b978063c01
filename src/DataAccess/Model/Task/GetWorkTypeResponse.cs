/*
 * Carries the available work types on top of the fields shared by CommonResponse.
 */
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using System.Collections.Generic;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    public partial class GetWorkTypeResponse : CommonResponse
    {
        public IList<WorkType> WorkTypes { get; set; }
    }
}
