using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Droid;
using SQLite;
using Xamarin.Forms;

[assembly: Dependency(typeof(FileHelper))]
namespace BELLERA.BRIRITRO.TaskFlow.Droid
{
    /// <summary>
    /// The notification database lives in the app's own files folder.
    /// </summary>
    public class FileHelper : IFileHelper
    {
        public const string DB_NAME = "TaskFlow.db3";

        public SQLiteAsyncConnection DbConnection()
        {
            string path = System.IO.Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, DB_NAME);
            return new SQLiteAsyncConnection(path);
        }
    }
}
