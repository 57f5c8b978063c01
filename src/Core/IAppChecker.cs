namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Reads the latest published and the installed app version.
    /// </summary>
    public interface IAppChecker
    {
        string GetLatestVersion();
        string GetCurrentVersion();
    }
}
