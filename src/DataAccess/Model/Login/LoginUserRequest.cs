/*
 * Credentials sent to log a user in.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login
{

    public class LoginUserRequest
    {
        public string UserName { get; set; }
        public string Password { get; set; }

    }
}
