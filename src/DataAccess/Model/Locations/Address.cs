/*
 * Postal address of a location. JsonProperty binds each property to a camelCase JSON key, so the
 * names read from or written to JSON stay fixed whatever the C# property is called.
 */
using Newtonsoft.Json;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Locations
{
    public class Address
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

        [JsonProperty("countryDescription")]
        public string CountryDescription { get; set; }
    }
}
