/*
 * Response model built on CommonResponse that carries one Card. The card holds its number both as
 * a string and as a long, plus an array of PersonCard entries that tie the card to person ids.
 * Each field binds from the camel-case JSON key named in its attribute.
 */
using System;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using Newtonsoft.Json;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Participant
{
    public class GetCardResponse : CommonResponse
    {
        [JsonProperty("card")]
        public Card Card { get; set; }
    }

    public class Card
    {
        [JsonProperty("$type")]
        public string Type { get; set; }

        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("cardNumber")]
        public string CardNumber { get; set; }

        [JsonProperty("number")]
        public long Number { get; set; }

        /// <summary>
        /// Newtonsoft leaves the array null when the JSON has no "personCards" key, so callers must
        /// check for null before iterating.
        /// </summary>
        [JsonProperty("personCards")]
        public PersonCard[] PersonCards { get; set; }
    }
    public class PersonCard
    {
        [JsonProperty("$type")]
        public string Type { get; set; }

        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("personId")]
        public Guid PersonId { get; set; }
    }
}
