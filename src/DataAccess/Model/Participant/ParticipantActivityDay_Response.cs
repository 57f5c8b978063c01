/*
 * Adds, on top of CommonResponse, a Result object under the "result" key that wraps the list of
 * activity-day participants. The list stays null if the key is absent.
 */
using System.Collections.Generic;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using Newtonsoft.Json;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Participant
{
    public class GetActivityDayParticipantsResponse : CommonResponse
    {
        [JsonProperty("result")]
        public Result Result { get; set; }
    }

    public class Result
    {
        [JsonProperty("activityDayParticipants")]
        public List<ActivityDayParticipant> ActivityDayParticipants { get; set; }
    }
}
