/*
 * Carries a task's comments, with their attachments, on top of the fields shared by
 * CommonResponse.
 */
using System.Collections.Generic;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskComment
{
    public partial class TaskCommentResponse : CommonResponse
    {
        public IList<EmployeeTaskAttachment> EmployeeTaskAttachments { get; set; }
    }
}
