/*
 * Answers a comment save. Its ValidationResult is this namespace's type, which carries the saved
 * comment.
 */
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskSaveComment
{
    public partial class TaskSaveCommentResponse : CommonResponse
    {
        public ValidationResult ValidationResult { get; set; }
    }
}
