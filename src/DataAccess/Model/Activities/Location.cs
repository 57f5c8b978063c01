/*
 * Maps an activity's address from JSON (street, number, box, zip code, town and country) plus a
 * location name and id. ActivityDetail shows only LocationName and falls back to an empty string
 * when the location is null.
 */
using Newtonsoft.Json;
using System;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Activities
{
    public class Location
    {
        [JsonProperty("box")]
        public string Box { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("number")]
        public string Number { get; set; }

        [JsonProperty("street")]
        public string Street { get; set; }

        [JsonProperty("town")]
        public string Town { get; set; }

        [JsonProperty("zipCode")]
        public string ZipCode { get; set; }

        [JsonProperty("locationName")]
        public string LocationName { get; set; }

        [JsonProperty("locationId")]
        public Guid LocationId { get; set; }
    }
}
