namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    /// <summary>
    /// Language of a task. Id "0000" marks the "select language" placeholder.
    /// </summary>
    public class Language
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
