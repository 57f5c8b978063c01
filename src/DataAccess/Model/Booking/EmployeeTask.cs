/*
 * Employee assigned to a booking; BookingOverview.IsTask matches its EmployeeId against the
 * signed-in employee.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Booking
{
    public class EmployeeTask
    {
        public string Id { get; set; }
        public string EmployeeId { get; set; }
        public string EmployeeFirstName { get; set; }
        public string EmployeeLastName { get; set; }
    }
}
