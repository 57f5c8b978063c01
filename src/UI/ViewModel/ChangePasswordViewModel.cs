/*
 * Checks the three password fields locally, then sends the old and new password with the signed-in
 * employee's id to the change-password service on a worker thread. A failed check or a missing
 * network shows one toast and stops before any request is made. On success two MessagingCenter
 * messages are sent, and on a refusal the server's error message is shown. The loader shown before
 * the request is hidden on every outcome.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.ChangePassword;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager;
using BELLERA.BRIRITRO.TaskFlow;
using BELLERA.BRIRITRO.TaskFlow.UI.View;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.ViewModel
{
    public class ChangePasswordViewModel : BaseViewModel
    {
        public string CurrentPassword { get; set; }
        public string NewPassword { get; set; }
        public string ConfirmPassword { get; set; }

        /// <summary>
        /// Bound to CallChangePasswordAPI in the constructor; the command takes no parameter.
        /// </summary>
        public ICommand ChangePasswordCommand;

        public ChangePasswordViewModel()
        {
            ChangePasswordCommand = new Command(CallChangePasswordAPI);
        }

        /// <summary>
        /// Runs as async void from the command, so no caller can observe its exceptions; the catch
        /// below turns any service failure into a toast.
        /// </summary>
        private async void CallChangePasswordAPI()
        {
            if (IsValidData())
            {
                if (!Common.IsNetworkAvailable())
                {
                    Common.ShowToast(AppResource.NoInternet, 2);
                    return;
                }

                try
                {
                    Common.DisplayLoader(true);
                    var request = new ChangePasswordRequest
                    {
                        OldPassword = CurrentPassword,
                        NewPassword = NewPassword,
                        EmployeeId = App.Employee?.EmployeeId
                    };
                    // Task.Run keeps the blocking HttpRequest call off the UI thread while the
                    // request is in flight.
                    var response = await Task.Run(() => ServiceManager.GetInstance().HttpRequest<ChangePasswordResult>(SoapMethod.ChangePassword, request, HttpMethod.POST, null));
                    if (response != null && response.PasswordResult != null)
                    {
                        if (response.PasswordResult.IsSaved)
                        {
                            // Both keys are sent with true, so a page subscribed to either one can
                            // react to the saved change.
                            MessagingCenter.Send(this, "PasswordChange", true);
                            MessagingCenter.Send(this, "ChangePassword", true);
                            Common.DisplayLoader(false);
                        }
                        else
                        {
                            Common.DisplayLoader(false);
                            Common.ShowToast(response.PasswordResult.ErrorMessage, 2);
                        } 
                    }
                    else
                    {
                        // A null response or a missing PasswordResult only hides the loader, so
                        // the user sees no message.
                        Common.DisplayLoader(false);
                    }
                }
                catch (Exception ex)
                {
                    Common.DisplayLoader(false);
                    Common.ShowToast(AppResource.ErrorWhenSavingComment, 2);
                    Logger.Log("Error in UpdateComment : ", ex);
                }
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, so only one toast appears; for
        /// example, an empty current password with mismatched new and confirm values reports only
        /// CurrentPwdRequired.
        /// </summary>
        private bool IsValidData()
        {
            if (string.IsNullOrEmpty(CurrentPassword))
            {
                Common.ShowToast(AppResource.CurrentPwdRequired, 2);
                return false;
            }
            else if (string.IsNullOrEmpty(NewPassword))
            {
                Common.ShowToast(AppResource.NewPwdRequired, 2);
                return false;
            }
            else if (string.IsNullOrEmpty(ConfirmPassword))
            {
                Common.ShowToast(AppResource.CnfmPwdRequired, 2);
                return false;
            }
            else if (!NewPassword.Equals(ConfirmPassword))
            {
                Common.ShowToast(AppResource.PwdNotMatched, 2);
                return false;
            }
            return true;
        }
    }
}
