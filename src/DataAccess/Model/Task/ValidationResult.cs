/*
 * Validation outcome of a task save: a validity flag, a rule name and a message.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    public partial class ValidationResult
    {
        public object BrokenRuleName { get; set; }

        public object Message { get; set; }

        public bool IsValid { get; set; }
    }
}
