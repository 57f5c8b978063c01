/*
 * Response holding the employee's tasks as TaskDetails items alongside the CommonResponse fields.
 */
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using System.Collections.Generic;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    /// <summary>
    /// Employee Task List response
    /// </summary>
    public class TaskListResponse : CommonResponse
    {
        public IList< TaskDetails> EmployeeTasks { get; set; }
    }
}
