namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Settings
{
    /// <summary>
    /// This holds the server address and the shop credentials that are put into the login request.
    /// </summary>
    public class ConfigModel
    {
        /// <summary>
        /// Bind Server URL based on selection.
        /// </summary>
        public string ConfigURL { get; set; }
        /// <summary>
        /// Bind WebshopPassword value for login request
        /// </summary>
        public string WebshopPwd { get; set; }
        /// <summary>
        /// Bind WebsiteId value for login request
        /// </summary>
        public string WebshopId { get; set; }
    }

    
}
