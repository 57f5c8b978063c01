/*
 * Maps one activity from the server's JSON, with its day slots, location, age category and place
 * counts, and adds display properties for the UI. CurrentSelectedDate has no JsonProperty
 * attribute and must be set by the caller before FilterDay picks the days that start on that date.
 * The computed properties build text from Period, the first Day and AgeCategory, and return empty
 * or null where those parts are missing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Activities
{
    public class ActivityDetail
    {
        /// <summary>
        /// This is a public field rather than a property, but JsonProperty still maps it. Null
        /// means the JSON had no age category, which ShowAgeGroup and AgeGroup check.
        /// </summary>
        [JsonProperty("ageCategory")]
        public AgeCategory AgeCategory;

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("comments")]
        public string Comments { get; set; }

        [JsonProperty("days")]
        public List<Day> Days { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("freePlaces")]
        public long FreePlaces { get; set; }
        /// <summary>
        /// Compares the start date of each day, taken in that value's own offset with the time
        /// zeroed, against CurrentSelectedDate by ticks, so a CurrentSelectedDate with a time part
        /// matches nothing. Days must not be null; an empty list gives an empty result.
        /// </summary>
        internal List<Day> FilterDay()
        {
            var _filterItem = new List<Day>();
            foreach (var item in Days)
            {
                var period = item.Period;
                if(period.From.Date == CurrentSelectedDate)
                {
                    _filterItem.Add(item);
                }
            }

            return _filterItem;
        }

        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("imageUrl")]
        public string ImageUrl { get; set; }

        [JsonProperty("location")]
        public Location Location { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("period")]
        public Period Period { get; set; }

        [JsonProperty("price")]
        public long Price { get; set; }

        [JsonProperty("type")]
        public TypeClass ActivityType { get; set; }

        [JsonProperty("entryMethod")]
        public bool EntryMethod { get; set; }

        [JsonProperty("totalPlaces")]
        public long TotalPlaces { get; set; }

        [JsonProperty("agreements")]
        public string Agreements { get; set; }

        [JsonProperty("utilities")]
        public string Utilities { get; set; }

        [JsonProperty("numberOfDays")]
        public long NumberOfDays { get; set; }

        [JsonProperty("division")]
        public string Division { get; set; }

        [JsonProperty("lastUpdate")]
        public DateTimeOffset LastUpdate { get; set; }

        [JsonProperty("totalPlacesOverall")]
        public long TotalPlacesOverall { get; set; }

        [JsonProperty("reservedPlacesOverall")]
        public long ReservedPlacesOverall { get; set; }

        [JsonProperty("salesStart")]
        public string SalesStart { get; set; }

        [JsonProperty("salesStop")]
        public string SalesStop { get; set; }

        [JsonProperty("enableAmountOfOptions")]
        public bool EnableAmountOfOptions { get; set; }

        [JsonProperty("minAmountOfOptions")]
        public long MinAmountOfOptions { get; set; }

        [JsonProperty("maxAmountOfOptions")]
        public long MaxAmountOfOptions { get; set; }

        [JsonProperty("needExtraInformationFromUser")]
        public bool NeedExtraInformationFromUser { get; set; }

        [JsonProperty("uitpasEventId")]
        public string UitpasEventId { get; set; }

        [JsonProperty("requiresConsentFormForMinors")]
        public bool RequiresConsentFormForMinors { get; set; }

        [JsonProperty("consentFormForMinorsScenarioId")]
        public Guid ConsentFormForMinorsScenarioId { get; set; }

        public DateTime CurrentSelectedDate { get; set; }

        /// <summary>
        /// Uses Period.Until, whose getter turns a midnight end into 23:59:59, so an end at
        /// midnight shows the day before. Period must not be null.
        /// </summary>
        public string PeriodSlotDetails => $"{AppResource.StartDate} {Period.From.ToString("dd/MM/yyyy")} - {AppResource.EndDate} {Period.Until.ToString("dd/MM/yyyy")}";
        /// <summary>
        /// Only the first day is shown, and the text is empty when there are no days.
        /// </summary>
        public string DaySlotDetails => Days.Count == 0 ? string.Empty : $"{Days[0].Period.From.ToString("dd/MM/yyyy HH:mm")} - {Days[0].Period.Until.ToString("dd/MM/yyyy HH:mm")}";
        public bool IsShowPlace => Location != null;        
        public bool ShowAgeGroup => AgeCategory != null;
        /// <summary>
        /// Example: FromAge 6 and UntilAge 12 give "6 - 12 " followed by AppResource.Years.
        /// </summary>
        public string AgeGroup => AgeCategory == null ? null : $"{AgeCategory.FromAge} - {AgeCategory.UntilAge} {AppResource.Years}";
        public string LocationName => Location != null ? Location.LocationName : string.Empty;
        /// <summary>
        /// HasTask and HasParticipant look only at the first day and are false when there are no
        /// days.
        /// </summary>
        public bool HasTask => Days.Count != 0 && Days[0].HasLinkedTasks == true;
        public bool HasParticipant => Days.Count != 0 && Days[0].TotalParticipants > 0;
    }
}
