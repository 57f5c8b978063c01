/*
 * Carries the available task languages on top of the fields shared by CommonResponse.
 */
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using System.Collections.Generic;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    public partial class GetLanguageResponse : CommonResponse
    {
        public IList<Language> Languages { get; set; }
    }
}
