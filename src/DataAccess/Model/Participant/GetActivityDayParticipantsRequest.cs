/*
 * Request body for reading the participants of one activity day, serialized by Newtonsoft under
 * the camel-case keys shown. The four booking-state flags are sent as given, and the receiving
 * side decides their effect.
 */
using System;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using Newtonsoft.Json;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Participant
{
    public class GetActivityDayParticipantsRequest
    {
        [JsonProperty("activeDayId")]
        public Guid ActiveDayId { get; set; }
        [JsonProperty("booked")]
        public bool Booked { get; set; }
        [JsonProperty("bookedTemp")]
        public bool BookedTemp { get; set; }
        [JsonProperty("waiting")]
        public bool Waiting { get; set; }
        [JsonProperty("cancelled")]
        public bool Cancelled { get; set; }
    }
}
