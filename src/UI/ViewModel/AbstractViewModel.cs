using Acr.UserDialogs;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;

namespace BELLERA.BRIRITRO.TaskFlow.UI.CustomControls
{
    /// <summary>
    /// Base for view models that talk to the user through dialogs.
    /// </summary>
    public abstract class AbstractViewModel : BaseViewModel
    {
        protected AbstractViewModel(IUserDialogs dialogs)
        {
            Dialogs = dialogs;
        }

        protected IUserDialogs Dialogs { get; }

        /// <summary>
        /// Shows the outcome of an action to the user.
        /// </summary>
        /// <param name="msg"></param>
        protected virtual void Result(string msg)
        {
            Dialogs.Alert(msg);
        }
    }
}
