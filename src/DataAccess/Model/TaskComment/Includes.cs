namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskComment
{
    public partial class Includes
    {
        /// <summary>
        /// Attachments of Comment
        /// </summary>
        public bool Attachment { get; set; }

        /// <summary>
        /// Employee Name of who Posted the Comment
        /// </summary>
        public bool EmployeeName { get; set; }
    }
}
