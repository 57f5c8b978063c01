namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    public partial class Includes
    {
        public bool EmployeeName { get; set; }

        public bool Language { get; set; }

        public bool WorkGroup { get; set; }

        public bool WorkType { get; set; }

        /// <summary>
        /// Each flag asks the service to include that related data in the response.
        /// </summary>
        public bool Comment { get; set; } //comment related to the Task

        public bool Attachment { get; set; } //Attachment related to the Task
    }
}
