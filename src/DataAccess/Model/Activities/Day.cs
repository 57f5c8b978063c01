/*
 * Maps one day slot of an activity from JSON, with its period, free places, entry deadline and
 * participant counts, and adds two display values.
 */
using Newtonsoft.Json;
using System;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Activities
{
    public class Day
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("period")]
        public Period Period { get; set; }

        [JsonProperty("freePlaces")]
        public long FreePlaces { get; set; }

        [JsonProperty("entryDeadline")]
        public DateTimeOffset EntryDeadline { get; set; }

        [JsonProperty("totalParticipants")]
        public long TotalParticipants { get; set; }

        [JsonProperty("arrivedParticipants")]
        public long ArrivedParticipants { get; set; }

        [JsonProperty("hasLinkedTasks")]
        public bool HasLinkedTasks { get; set; }

        /// <summary>
        /// Shows the start and end down to the minute; the end goes through the midnight adjustment
        /// in Period.Until.
        /// </summary>
        public string DaySlotDetails => $"{Period.From.ToString("dd/MM/yyyy HH:mm")} - {Period.Until.ToString("dd/MM/yyyy HH:mm")}";
        /// <summary>
        /// Example: 20 total and 15 arrived give 5 absent.
        /// </summary>
        public long AbsentParticipants => TotalParticipants - ArrivedParticipants;
    }
}
