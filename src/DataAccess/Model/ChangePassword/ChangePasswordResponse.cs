/*
 * Password change reply: ChangePasswordResult wraps a response holding IsSaved and an
 * ErrorMessage.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.ChangePassword
{
    public class ChangePasswordResponse
    {
        public bool IsSaved { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class ChangePasswordResult
    {
        public ChangePasswordResponse PasswordResult { get; set; }
    }
}
