/*
 * Validation outcome of a status change: a validity flag, a broken rule name and a message.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskComment
{
    public partial class ValidationResult
    {
        public object BrokenRuleName { get; set; }

        public object Message { get; set; }

        public bool IsValid { get; set; }
    }
}
