/*
 * Reply fields that service responses inherit: a message and a success flag.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common
{

    public class CommonResponse
    {
        public string Message { get; set; }
        public bool Success { get; set; }
    }

}
