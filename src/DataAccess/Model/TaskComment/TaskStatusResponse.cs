/*
 * Answers a task status change, carrying the validation result from this namespace.
 */
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskComment
{
    public partial class TaskStatusResponse : CommonResponse
    {
        public ValidationResult ValidationResult { get; set; }
    }
}
