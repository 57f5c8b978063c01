/*
 * Defines the JSON shape of a participant entry: Newtonsoft maps the camel-case keys to the
 * properties, and the person's name arrives as a nested object.
 */
using System;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Participant;
using Newtonsoft.Json;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Participant
{
    public class EntryParticipant
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("entryId")]
        public Guid EntryId { get; set; }

        [JsonProperty("personId")]
        public Guid PersonId { get; set; }

        [JsonProperty("personName")]
        public PersonName PersonName { get; set; }
    }
    /// <summary>
    /// PersonName has no JsonProperty attributes, so its properties bind by Newtonsoft's default
    /// name matching.
    /// </summary>
    public class PersonName
    {
        public string First { get; set; }
        public string Last { get; set; }
        public string Middle { get; set; }
        public string Initials { get; set; }
    }
}
