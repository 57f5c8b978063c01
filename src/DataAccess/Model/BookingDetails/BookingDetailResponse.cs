/*
 * Models the booking detail reply and adds read-only display properties for the UI to bind to. The
 * raw service fields are set first, and the computed getters derive labels, time strings and
 * show/hide flags from them on every read, with no caching. Several getters read app-wide state:
 * App.Employee controls price and customer visibility, and an application property picks the
 * activity label. That state must be set before a booking is displayed.
 */
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Infrastructure;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using System;
using System.Collections.Generic;
using BELLERA.BRIRITRO.TaskFlow.Core;
using System.Globalization;
using BELLERA.BRIRITRO.TaskFlow.UI;
using BELLERA.BRIRITRO.TaskFlow.UI.View;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingComment;
using System.Linq;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingDetails
{
    /// <summary>
    /// Reservations holds the returned bookings, next to the Message and Success fields inherited
    /// from CommonResponse.
    /// </summary>
    public class BookingDetailResponse : CommonResponse
    {
        public IList<BookingDetail> Reservations { get; set; }
    }

    public class BookingDetail
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public string ReservationNo { get; set; }
        public string SeriesNumber { get; set; }
        public string SetNumber { get; set; }
        public DateTime StartDateTime { get; set; }
        /// <summary>
        /// Stacks the start and end times on three lines with a bar between them. A booking from
        /// 09:00 to 10:30 yields 09:00, a newline, |, a newline, then 10:30.
        /// </summary>
        public string TimeSlot
        {
            get
            {
                return StartDateTime.ToString("HH:mm") + "\n|\n" + EndDateTime.ToString("HH:mm");

            }
        }

        /// <summary>
        /// Raw amount string stored by the TotalAmount setter. IsShowAmount also parses it, so it
        /// is kept unformatted.
        /// </summary>
        private string _amount;
        public string TimeSlotDetail
        {
            get
            {
                // When the end time is exactly midnight, one second is taken off, so the range
                // ends at 23:59 of the previous day instead of 00:00 of the next. Any other end
                // time is shown as is. Both ends use the culture from Common.GetCulturalInfo, and
                // ToTitleCase then capitalizes each word, such as a lowercase month name.
                switch (EndDateTime.ToString("HH:mm"))
                {
                    case "00:00":
                        return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(StartDateTime.ToString("dd MMM yyyy HH:mm", TaskFlow.Core.Common.GetCulturalInfo()) + " - " + EndDateTime.AddSeconds(-1).ToString("dd MMM yyyy HH:mm", TaskFlow.Core.Common.GetCulturalInfo()));

                    default:
                        return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(StartDateTime.ToString("dd MMM yyyy HH:mm", TaskFlow.Core.Common.GetCulturalInfo()) + " - " + EndDateTime.ToString("dd MMM yyyy HH:mm", TaskFlow.Core.Common.GetCulturalInfo()));

                }
            }
        }

        public DateTime EndDateTime { get; set; }
        public int ParticipantsCount { get; set; }
        public double Amount { get; set; }
        public double PostedAmount { get; set; }
        /// <summary>
        /// The setter keeps the raw value, and the getter returns it passed through
        /// App.GetCurrencySymbol. A read therefore does not give back the string that was written.
        /// </summary>
        public string TotalAmount
        {
            get
            {
                return App.GetCurrencySymbol(_amount);
            }
            set
            {
                _amount = value;
            }
        }
        public double RentalPrice { get; set; }
        public double SalesPrice { get; set; }
        public double Balance { get; set; }
        public bool HasBeenInvoiced { get; set; }
        /// <summary>
        /// IsTask, IsRental and IsShowCommentList are false both when their list is null and when
        /// it is empty.
        /// </summary>
        public bool IsTask
        {
            get
            {
                return this.EmployeeTasks != null && this.EmployeeTasks.Count > 0;
            }
        }
        public bool IsRental
        {
            get
            {
                return this.RentalDetails != null && this.RentalDetails.Count > 0;
            }
        }
        public bool IsShowCommentList
        {
            get
            {
                return this.CommentList != null && this.CommentList.Count > 0;
            }
        }
        public bool ToPay { get; set; }
        public ReservationActivity ReservationActivity { get; set; }
        public Place Place { get; set; }
        public bool IsShowPlace
        {
            get
            {
                // False when Place is null or its Description is null, empty or whitespace.
                // IsShowInfrastructure applies the same rule to Infrastructure.
                return !string.IsNullOrWhiteSpace(this.Place?.Description);
            }
        }
        public InfrastructureDetails Infrastructure { get; set; }
        public bool IsShowInfrastructure
        {
            get
            {
                return !string.IsNullOrWhiteSpace(this.Infrastructure?.Description);
            }
        }
        public IList<object> ReservedPlaces { get; set; }
        public DateTime DateCreated { get; set; }
        public bool IsShowParticipantCount
        {
            get
            {
                return ParticipantsCount > 0;
            }
        }
        public bool IsShowAmount
        {
            get
            {
                // Shows the amount only when the raw amount converts to a nonzero value and the
                // employee is not set to hide prices. App.Employee must be set before this is
                // read.
                return BELLERA.BRIRITRO.TaskFlow.Core.Common.ConvertAmount(_amount) != 0 && !App.Employee.TaskflowHidePrices;
            }
        }
        public bool IsShowCustomer
        {
            get
            {
                return this.Customer != null;
            }
        }
        public bool ShowCustomerInfo
        {
            get
            {
                // Unlike IsShowCustomer, this also needs the employee's
                // TaskflowShowCustomerDetails setting.
                return this.Customer != null && App.Employee.TaskflowShowCustomerDetails;
            }
        }
        public IList<string> EmployeeTaskIds { get; set; }
        public IList<TaskDetails> EmployeeTasks { get; set; }
        public Customer Customer { get; set; }
        public Contacts Contact { get; set; }
        public bool IsShowContacts
        {
            get
            {
                return Contact != null;
            }
        }
        public IList<Rental> RentalDetails { get; set; }
        public IList<BookingCommentDetail> CommentList { get; set; }
        public IList<ReservationArticleSale> ReservationArticleSales { get; set; }
        public IList<RentalOrders> ReservationRentalOrders { get; set; }
        public bool IsShowSalesArticle
        {
            get
            {
                return ReservationArticleSales != null && ReservationArticleSales.Count > 0;
            }
        }
        public bool IsShowRentalArticle
        {
            get
            {
                return ReservationRentalOrders != null && ReservationRentalOrders.Count > 0;
            }
        }
        public string ReservationDisplayName
        {
            get
            {
                // Reads the ActivityDisplay application property as an integer and casts it to the
                // ActivityDisplay enum. The ActivityCode setting shows the activity Name, and any
                // other value shows its Description. ReservationActivity must not be null.
                var displayByCode = (ActivityDisplay)Convert.ToInt32(TaskFlow.Core.Properties.GetApplicationProperty("ActivityDisplay", false));

                return displayByCode == ActivityDisplay.ActivityCode ? this.ReservationActivity.Name : this.ReservationActivity.Description;
            }
        }

        public IEnumerable<string> RentalOrderIds
        {
            get
            {
                IList<string> idList = new List<string>();

                // Collects distinct rental order ids in first-seen order. The Where filter runs
                // lazily as the loop advances, so it checks the list as it grows: ids A, B, A give
                // A, B. ReservationRentalOrders must not be null, because Where throws on a null
                // source. IsShowRentalArticle tells when the list has items.
                foreach (RentalOrders rentalOrder in ReservationRentalOrders.Where(rentalOrder => !idList.Contains(rentalOrder.RentalOrderId)))
                {
                    idList.Add(rentalOrder.RentalOrderId);
                }

                return idList;
            }
        }

        public IList<string> RentalOrderNos
        {
            get
            {
                IList<string> noList = new List<string>();

                // Same first-seen de-duplication as RentalOrderIds, applied to RentalNo.
                foreach (RentalOrders rentalOrder in ReservationRentalOrders.Where(rentalOrder => !noList.Contains(rentalOrder.RentalNo)))
                {
                    noList.Add(rentalOrder.RentalNo);
                }

                return noList;
            }
        }
        /// <summary>
        /// Section headings built from the localized resources, uppercased with the current culture
        /// on each read.
        /// </summary>
        public string TaskLbl => AppResource.Tasks.ToUpper();

        public string RentalLbl => AppResource.Rental.ToUpper();
    }
}
