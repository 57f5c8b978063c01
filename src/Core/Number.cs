using System.ComponentModel;

namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Check state held as text in a StyleId.
    /// </summary>
    public enum Number
    {
        [Description("0")]
        Zero = 0,
        [Description("1")]
        One = 1
    }
}
