/*
 * Holds one reservation from a booking overview list and derives display strings from it: clock
 * times, a two-line time slot, a full date range and a title. The title reads two application
 * properties on every access. IsTask compares the attached employee tasks with the signed-in
 * employee held by App, so both must be set before these getters run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.UI.View;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Booking
{
    public class BookingOverview
    {
        #region General Properties     
        public string ReservationId { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public CustomerName CustomerName { get; set; }
        public string InfrastructureId { get; set; }
        public string InfrastructureCode { get; set; }
        public string InfrastructureDescription { get; set; }
        public bool HasAttachments { get; set; }
        public string PlaceId { get; set; }
        public string PlaceName { get; set; }
        public string ActivityId { get; set; }
        public string ActivityName { get; set; }
        public string ActivityDescription { get; set; }
        public bool IsOptionalReservation { get; set; }
        public IList<EmployeeTask> EmployeeTasks { get; set; }

        /// <summary>
        /// Maps the JSON key hasBeenInvoiced explicitly; the other properties use Newtonsoft's
        /// default, case-insensitive name matching.
        /// </summary>
        [JsonProperty(PropertyName = "hasBeenInvoiced")]
        public bool HasBeenInvoiced { get; set; }
        #endregion
        #region Calculated Properties

        public string StartTime
        {
            get
            {
                return StartDateTime.ToString("HH:mm");
            }
        }
        public string EndTime
        {
            get
            {
                // An end at exactly midnight is moved back one second so it shows as 23:59 instead
                // of 00:00; any other end time is shown unchanged.
                return EndDateTime.ToString("HH:mm").Equals("00:00") ? EndDateTime.AddSeconds(-1).ToString("HH:mm") : EndDateTime.ToString("HH:mm");
            }
        }
        public string TimeSlot
        {
            get
            {
                // Start and end are stacked on separate lines with a bar between them, e.g. 09:00,
                // then |, then 10:30.
                return this.StartDateTime.ToString("HH:mm") + "\n|\n" + this.EndDateTime.ToString("HH:mm");
            }
        }
        public string TimeSlotDetail
        {
            get
            {
                return this.StartDateTime.ToString("dd/MM/yyyy HH:mm") + " - " + this.EndDateTime.ToString("dd/MM/yyyy HH:mm");
            }
        }
        public bool IsTask
        {
            get
            {
                // True only when the list is non-null and at least one task's EmployeeId equals
                // the signed-in employee's id; a null list gives false.
                return this.EmployeeTasks != null && this.EmployeeTasks.Where(t => t.EmployeeId == App.Employee.EmployeeId).ToList().Count > 0;
            }
        }
        public bool IsPlaceAvailable
        {
            get
            {
                return !string.IsNullOrWhiteSpace(PlaceName);
            }
        }

        public string ReservationDisplayName
        {
            get
            {
                // The stored value is converted to an int and cast to BookingDisplay; Activity
                // shows the activity, and any other value shows the customer's first and last
                // name.
                BookingDisplay bookingDisplay = (BookingDisplay)Convert.ToInt32(Properties.GetApplicationProperty("BookingDisplay", false));
                if (bookingDisplay == BookingDisplay.Activity)
                {
                    var activityDisplay = (ActivityDisplay)Convert.ToInt32(Properties.GetApplicationProperty("ActivityDisplay", false));
                    // ActivityCode selects ActivityName; any other ActivityDisplay value selects
                    // ActivityDescription.
                    return (activityDisplay == ActivityDisplay.ActivityCode) ? ActivityName : ActivityDescription;
                }
                else
                {
                    return CustomerName.CustomerFullName;
                }
            }

        }

        #endregion
    }
}
