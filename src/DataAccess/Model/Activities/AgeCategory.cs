/*
 * Maps the age category attached to an activity from JSON: age limits in years and months, the
 * matching birth-date range, a description and a blocked flag. ActivityDetail shows only FromAge
 * and UntilAge, as its "from - until" age group text.
 */
using Newtonsoft.Json;
using System;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Activities
{
    public class AgeCategory
    {
        [JsonProperty("fromAge")]
        public long FromAge { get; set; }

        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("untilAge")]
        public long UntilAge { get; set; }

        [JsonProperty("birthDateFrom")]
        public DateTimeOffset BirthDateFrom { get; set; }

        [JsonProperty("birthDateUntil")]
        public DateTimeOffset BirthDateUntil { get; set; }

        /// <summary>
        /// The JSON field "type" is read into this numeric property.
        /// </summary>
        [JsonProperty("type")]
        public long TemperaturesType { get; set; }

        [JsonProperty("fromAgeMonths")]
        public long FromAgeMonths { get; set; }

        [JsonProperty("untilAgeMonths")]
        public long UntilAgeMonths { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("blocked")]
        public bool Blocked { get; set; }
    }
}
