namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common
{
    /// <summary>
    /// Common request.
    /// </summary>
    public class CommonRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common.CommonRequest"/> class.
        /// </summary>
        /// <param name="serviceId">Service identifier.</param>
        /// <param name="language">Language.</param>
        public CommonRequest(string serviceId, string language)
        {
            // ServiceId and Language are fixed at construction, but their setters still allow them
            // to change later.
            ServiceId = serviceId;
            Language = language;
        }

        /// <summary>
        /// Gets or sets the service identifier.
        /// </summary>
        /// <value>The service identifier.</value>
        public string ServiceId { get; set; }

        /// <summary>
        /// Gets or sets the language.
        /// </summary>
        /// <value>The language.</value>
        public string Language { get; set; }
    }
}
