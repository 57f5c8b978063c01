namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskComment
{
    public partial class TaskStatusRequest
    {
        public string Id { get; set; } //Unique Id of Employee Task
        
        /// <summary>
        /// Numeric status code as the service defines it.
        /// </summary>
        public int Status { get; set; } //Task Status

        public string EmployeeId { get; set; } //Employee Key
    }
}
