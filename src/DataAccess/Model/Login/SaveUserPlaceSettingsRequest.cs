/*
 * Saves the list of place ids chosen for an employee.
 */
using System.Collections.Generic;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login
{
    public class SaveUserPlaceSettingsRequest
    {
        public string EmployeeId { get; set; }
        public List<string> PlaceIds { get; set; }
    }
}
