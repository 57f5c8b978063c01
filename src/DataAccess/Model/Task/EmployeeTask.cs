using System;
using System.Collections.Generic;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    public partial class EmployeeTask
    {
        /// <summary>
        /// Employee Task Key
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Employee Task Start Date
        /// </summary>
        public DateTime From { get; set; }

        /// <summary>
        /// Employee Task End Date
        /// </summary>
        public DateTime Until { get; set; }

        /// <summary>
        /// Employee Task Status
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// Employee Task Notes
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Key of the Employee linked to this task
        /// </summary>
        public string EmployeeId { get; set; }

        /// <summary>
        /// Name of the Employee linked to this task
        /// </summary>
        public EmployeeName EmployeeName { get; set; }

        /// <summary>
        /// Language of the Task 
        /// </summary>
        public Language Language { get; set; }

        /// <summary>
        /// Work Type of Task
        /// </summary>
        public WorkType WorkType { get; set; }

        /// <summary>
        /// Task Type. 0 if Employee Task and 1 if Organization Task
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// Skill ids required for the task; sent on save together with UpdateSkills.
        /// </summary>
        public List<string> NeededSkillIds { get; set; }
    }

    /// <summary>
    /// Assigns several tasks to one employee in one call.
    /// </summary>
    public class AssignEmployeeRequest
    {
        public string EmployeeId { get; set; }

        public List<string> EmployeeTaskIds { get; set; }
    }

}
