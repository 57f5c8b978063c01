namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    public partial class DeleteTaskRequest
    {
        /// <summary>
        /// Id of Task to be Deleted.
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// TaskFlow Login User's Id.
        /// </summary>
        public string DeletedByEmployeeId { get; set; }
    }
}
