/*
 * Validation outcome of saving a comment. Unlike the other validation results, its rule name and
 * message are strings, and it also returns the saved comment with its attachment.
 */
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskComment;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskSaveComment
{
    public partial class ValidationResult
    {
        /// <summary>
        /// Comment and Attachment Object
        /// </summary>
        public EmployeeTaskAttachment EmployeeTaskAttachment { get; set; }

        public string BrokenRuleName { get; set; }

        public string Message { get; set; }

        public bool IsValid { get; set; }
    }
}
