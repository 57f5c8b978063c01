namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskComment
{
    public partial class TaskCommentRequest
    {
        /// <summary>
        /// Unique Id of Employee Task
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Employee Task Key of Employee's Task
        /// </summary>
        public string EmployeeTaskId { get; set; }

        /// <summary>
        /// Employee Key of Employee's Task
        /// </summary>
        public string EmployeeId { get; set; }
    }
}
