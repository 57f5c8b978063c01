/*
 * Maps an activity's type from JSON as a code, an id and a name; ActivityDetail exposes it as
 * ActivityType.
 */
using Newtonsoft.Json;
using System;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Activities
{
    public class TypeClass
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
