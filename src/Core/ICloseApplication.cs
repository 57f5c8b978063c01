namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Closes the app.
    /// </summary>
    public interface ICloseApplication
    {
        void CloseApp();
    }
}
