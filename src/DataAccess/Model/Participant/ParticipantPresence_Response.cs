/*
 * Carries the result of a presence update: the CommonResponse fields plus a PresenceResponse that
 * states whether validation passed, a message, and the name of the broken rule.
 */
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using Newtonsoft.Json;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Participant
{
    public class UpdateParticipantPresenceResponse : CommonResponse
    {
       
        /// <summary>
        /// Without a JsonProperty attribute, this binds to a JSON key matching its own name.
        /// </summary>
        public PresenceResponse ValidationResult { get; set; }
       
    }
    
    public class PresenceResponse
    {
        [JsonProperty("IsValid")]
        public bool IsValid { get; set; }

        [JsonProperty("Message")]
        public string Message { get; set; }

        [JsonProperty("brokenRuleName")]
        public string BrokenRuleName { get; set; }
    }
}
