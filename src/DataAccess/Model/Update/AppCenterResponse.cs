/*
 * Update reply holding only a download URL.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Update
{
    public partial class AppCenterResponse
    {
        public string Download_url { get; set; }
    }
}
