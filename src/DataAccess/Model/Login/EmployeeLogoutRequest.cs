namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login
{
    /// <summary>
    /// Employee logout request model.
    /// </summary>
    public class EmployeeLogoutRequest
    {
        /// <summary>
        /// Gets or sets the employee id.
        /// </summary>
        /// <value>The employee id.</value>
        public string EmployeeId { get; set; }

        /// <summary>
        /// Gets or sets the device token.
        /// </summary>
        /// <value>The device token.</value>
        public string DeviceToken { get; set; }
    }
}
