namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    public partial class GetEmployeeRequest
    {
        /// <summary>
        /// Id of Work group (Consumer or Company)
        /// </summary>
        public string WorkTypeId { get; set; }

        /// <summary>
        /// For filtering employees based on skill sub category
        /// </summary>
        public string SkillSubCategoryIds { get; set; }

        /// <summary>
        /// Date to Start filtering
        /// </summary>
        public string AvailableFrom { get; set; }

        /// <summary>
        /// Date to end filtering
        /// </summary>
        public string AvailableUntil { get; set; }

        /// <summary>
        /// Asks the service to include picture and work-group data in the result.
        /// </summary>
        public bool IncludeImageWorkGroups { get; set; }
    }
}
