using System.Threading.Tasks;

namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Remote configuration values of the platform.
    /// </summary>
    public interface IRemoteConfigurationService
    {
        Task FetchAndActivate();
        string GetString(string key);
    }
}
