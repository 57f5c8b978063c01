namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Hides the soft keyboard.
    /// </summary>
    public interface IForceKeyboardDismissalService
    {
        void DismissKeyboard();
    }
}
