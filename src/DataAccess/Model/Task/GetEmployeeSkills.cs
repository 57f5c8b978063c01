/*
 * Response shape for an employee skills request: a list of skills, each holding categories, each
 * of which holds subcategories.
 */
using System.Collections.Generic;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    public partial class GetEmployeeSkills : CommonResponse
    {
        /// <summary>
        /// Null when the request failed.
        /// </summary>
        public IList<Skill> Result { get; set; }
    }

    /// <summary>
    /// Top level of the three-level skill tree; Categories holds the next level down.
    /// </summary>
    public class Skill
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public IList<SkillCategory> Categories { get; set; }
    }

    public class SkillCategory
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public IList<SkillSubCategory> SubCategories { get; set; }
    }
}
