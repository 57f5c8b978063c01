/*
 * Maps a participant's personal details from camel-case JSON keys, including names, three phone
 * numbers and birth data.
 */
using System;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Participant;
using Newtonsoft.Json;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Participant
{
    public class ParticipantInfo
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        /// <summary>
        /// Gender and Age are read as long integers, and the code attaches no meaning to gender
        /// values.
        /// </summary>
        [JsonProperty("gender")]
        public long Gender { get; set; }

        [JsonProperty("age")]
        public long Age { get; set; }

        /// <summary>
        /// DateTimeOffset keeps the offset that the JSON birth date carries.
        /// </summary>
        [JsonProperty("birthDate")]
        public DateTimeOffset BirthDate { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("phone2")]
        public string Phone2 { get; set; }

        [JsonProperty("cellPhone")]
        public string CellPhone { get; set; }

    }
}
