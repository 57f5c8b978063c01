/*
 * Response that adds the list of found activities, under the JSON name "activities", to the fields
 * of CommonResponse.
 */
using Newtonsoft.Json;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using System.Collections.Generic;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Activities
{
    public class FindActivityResponse : CommonResponse
    {
        [JsonProperty("activities")]
        public List<ActivityDetail> Activities { get; set; }
    }
}
