/*
 * Request body that marks one participant present or absent for an activity day. It names the day,
 * the entry participant and their activity-day link by id, and the attributes serialize the keys
 * in Pascal case.
 */
using System;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Participant;
using Newtonsoft.Json;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Participant
{
    public class UpdateParticipantPresenceRequest
    {
        [JsonProperty("ActivityDayId")]
        public Guid ActivityDayId { get; set; }

        [JsonProperty("EntryParticipantId")]
        public Guid EntryParticipantId { get; set; }

        [JsonProperty("EntryParticipantActivityDayId")]
        public Guid EntryParticipantActivityDayId { get; set; }

        [JsonProperty("Present")]
        public bool Present { get; set; }
    }
}
