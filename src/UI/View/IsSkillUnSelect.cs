namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    /// <summary>
    /// Sent as its integer in the "SkillClicked" message; the receiver treats "1" as selected.
    /// </summary>
    public enum IsSkillUnSelect
    {
        UnSelect = 0,
        Select = 1
    }
}
