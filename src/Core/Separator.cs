namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Decimal separator setting; the name is stored in Separator.
    /// </summary>
    public enum Separator
    {
        None,
        COMMA,
        DOT
    }
}
