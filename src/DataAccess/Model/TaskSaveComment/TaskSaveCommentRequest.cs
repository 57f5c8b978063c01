using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskComment;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskSaveComment
{
    public partial class TaskSaveCommentRequest
    {
        /// <summary>
        /// Task State Change Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Employee Task Key
        /// </summary>
        public string EmployeeTaskId { get; set; }

        /// <summary>
        /// Description of new Attachment
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Notes of Employee's Task
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Attachment of Employee's Task
        /// </summary>
        public EmployeeTaskAttachment Attachment { get; set; }

        /// <summary>
        /// Employee Key
        /// </summary>
        public string EmployeeId { get; set; }
    }
}
