using SQLite;

namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Gives the connection to the app's local database.
    /// </summary>
    public interface IFileHelper
    {
        SQLiteAsyncConnection DbConnection();
    }
}
