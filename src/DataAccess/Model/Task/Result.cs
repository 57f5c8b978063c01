/*
 * Pairs the saved employee task with the validation outcome of the save.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    public partial class Result
    {
        public EmployeeTask EmployeeTask { get; set; }

        public ValidationResult ValidationResult { get; set; }
    }
}
