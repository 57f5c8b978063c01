/*
 * Request body for finding an employee's activities; it sends the employee id and the from and
 * until bounds as strings under their JSON names.
 */
using Newtonsoft.Json;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Activities
{
    public class FindActivityRequest
    {
        [JsonProperty("employeeId")]
        public string EmployeeId { get; set; }
        [JsonProperty("from")]
        public string From { get; set; }
        [JsonProperty("until")]
        public string Until { get; set; }
    }
}
