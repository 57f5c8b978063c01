/*
 * Android ICloseApplication registered with the Xamarin.Forms DependencyService. It closes the app
 * by finishing the current activity and those below it with the same affinity.
 */
using Android.App;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(CloseApplication))]
namespace BELLERA.BRIRITRO.TaskFlow.Droid
{
    public class CloseApplication : ICloseApplication
    {
        public void CloseApp()
        {
            Activity activity = (Activity)Forms.Context;
            activity.FinishAffinity();
        }
    }
}
