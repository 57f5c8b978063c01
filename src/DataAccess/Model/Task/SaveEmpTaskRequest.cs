/*
 * Asks to save an employee task, with flags to update skills and ignore warnings, plus the saver's
 * id.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    public partial class SaveEmpTaskRequest
    {
        public EmployeeTask EmployeeTask { get; set; }

        public bool UpdateSkills { get; set; }

        public bool IgnoreWarnings { get; set; }


        public string SavedByEmployeeId { get; set; }
    }
}
