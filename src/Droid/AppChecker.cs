using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(AppChecker))]
namespace BELLERA.BRIRITRO.TaskFlow.Droid
{
    /// <summary>
    /// The installed version comes from the package manager, the latest published one from Remote Config.
    /// </summary>
    public class AppChecker : IAppChecker
    {
        public const string LATEST_VERSION = "TASKFLOW_LATEST_VERSION";

        public string GetLatestVersion()
        {
            return DependencyService.Get<IRemoteConfigurationService>().GetString(LATEST_VERSION);
        }

        public string GetCurrentVersion()
        {
            return Common.GetVersionNumber();
        }
    }
}
