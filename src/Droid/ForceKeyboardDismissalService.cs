/*
 * Android keyboard service registered with the Xamarin.Forms DependencyService. It asks the input
 * method manager to hide the soft keyboard for the window of whichever view has focus.
 */
using Android.App;
using Android.Content;
using Android.Views.InputMethods;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(ForceKeyboardDismissalService))]
namespace BELLERA.BRIRITRO.TaskFlow.Droid
{
    public class ForceKeyboardDismissalService : IForceKeyboardDismissalService
    {
        public void DismissKeyboard()
        {
            Activity activity = (Activity)Forms.Context;
            InputMethodManager inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            // The ?. passes a null token instead of throwing when no view has focus.
            inputMethodManager.HideSoftInputFromWindow(activity.CurrentFocus?.WindowToken, HideSoftInputFlags.None);
        }
    }
}
