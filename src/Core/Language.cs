using System.ComponentModel;

namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// App languages; the description is the culture name, whose last two letters are the
    /// language code sent to the service.
    /// </summary>
    public enum Language
    {
        [Description("en-EN")]
        English,
        [Description("fr-FR")]
        French,
        [Description("nl-NL")]
        Dutch,
        [Description("de-DE")]
        German
    }
}
