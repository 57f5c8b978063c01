/*
 * Attachment of a task comment, holding only its file name.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskComment
{
    public partial class Attachment
    {
        public string FileName { get; set; }
    }
}
