/*
 * Wraps the locations list; the JSON key locations fills the public Locations field.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Locations
{
    public class GetLocationsResponse
    {
        [JsonProperty("locations")]
        public List<LocationDetails> Locations;
    }
}
