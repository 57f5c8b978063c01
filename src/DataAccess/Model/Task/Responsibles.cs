/*
 * Holds the data of a responsible employee. FullName falls back to "Unknown user" when the name
 * object is null, just as in Employees.
 */
using System;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    public partial class Responsibles
    {
        public string EmployeeId { get; set; }
        public string Code { get; set; }
        public DateTime BirthDate { get; set; }
        public int Gender { get; set; }
        public string Email { get; set; }
        public EmployeeName Name { get; set; }
        public string FullName => Name == null ? "Unknown user" : Name.First + " " + Name.Last;
    }
}
