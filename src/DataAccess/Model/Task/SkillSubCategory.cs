namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    /// <summary>
    /// Skill sub category offered when a task is created; the category and skill fields are
    /// filled in from the parents when the list is built.
    /// </summary>
    public class SkillSubCategory
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public bool IsSelected { get; set; }
        public string SkillCatCode { get; set; }
        public string SkillCatDescription { get; set; }
        public string SkillCode { get; set; }
        public string SkillDescription { get; set; }
    }
}
