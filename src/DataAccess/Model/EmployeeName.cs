namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model
{
    /// <summary>
    /// Name of an employee, shared by the task and task comment models.
    /// </summary>
    public class EmployeeName
    {
        public string First { get; set; }
        public string Last { get; set; }
        public string Middle { get; set; }
    }
}
