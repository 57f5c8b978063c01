/*
 * Carries the employee list on top of the fields shared by CommonResponse.
 */
using System.Collections.Generic;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    public partial class GetEmployeeResponse : CommonResponse
    {
        public IList<Employees> Result { get; set; }
    }
}
