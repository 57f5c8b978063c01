/*
 * Adapts a .NET delegate to Google Play services' IOnCompleteListener, so FirestoreExtension can
 * pass lambdas that Java calls when a Task finishes.
 */
using System;
using Android.Gms.Tasks;
using Java.Lang;

namespace BELLERA.BRIRITRO.TaskFlow.Droid.Anayltics.FireStore
{
  public class OnCompleteEventHandleListener : Java.Lang.Object, IOnCompleteListener
  {
    private readonly Action<Android.Gms.Tasks.Task> _completeAction;

    public OnCompleteEventHandleListener(Action<Android.Gms.Tasks.Task> completeAction)
    {
      _completeAction = completeAction;
    }


    public void OnComplete(Android.Gms.Tasks.Task task) => _completeAction.Invoke(task);

  }
}
