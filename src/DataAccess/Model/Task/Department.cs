/*
 * Plain data holder for a department's id, code and name.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    public class Department
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
