/*
 * First, last and middle name, bound to the lowercase JSON keys first, last and middle.
 */
using Newtonsoft.Json;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Locations
{
    public class Name
    {
        [JsonProperty("first")]
        public string First { get; set; }

        [JsonProperty("last")]
        public string Last { get; set; }

        [JsonProperty("middle")]
        public string Middle { get; set; }
    }
}
