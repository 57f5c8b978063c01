/*
 * Answers a task save, carrying the saved task and its validation result.
 */
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    public partial class SaveEmpTaskResponse : CommonResponse
    {
        public Result Result { get; set; }
    }
}
