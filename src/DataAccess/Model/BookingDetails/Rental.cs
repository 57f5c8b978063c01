/*
 * Holds one rental order with its customer, contact, order lines and employee tasks, and derives
 * what a detail view shows: title, status text and icon, time slots and visibility flags. Prices
 * and customer details also depend on the signed-in employee's TaskflowHidePrices and
 * TaskflowShowCustomerDetails settings held by App. Two rentals are equal when their RentalNo
 * strings match, which EqualityComparer<Rental>.Default, and so Distinct or Contains, relies on.
 */
using System;
using System.Collections.Generic;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.UI.View;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingDetails
{
    using Common = BELLERA.BRIRITRO.TaskFlow.Core.Common;

    public class Rental : IEquatable<Rental>
    {
        #region Properties
        public string Id { get; set; }
        public string RentalNo { get; set; }
        public string RentalWebNo { get; set; }
        public int RentalOrderStatus { get; set; }
        public int RentalAdministrativeStatus { get; set; }
        public Customer Customer { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public string Comment { get; set; }
        public string RentalLocation { get; set; }
        /// <summary>
        /// Raw amount as received; the TotalAmount getter converts it on each read.
        /// </summary>
        string _amount;
        public string TotalAmount
        {
            get
            {
                // Returns whatever App.GetCurrencySymbol makes of the stored raw value, on every
                // read.
                return App.GetCurrencySymbol(_amount);
            }
            set
            {
                _amount = value;
            }
        }
        public IList<RentalOrders> RentalOrderLines { get; set; }
        public Contacts CustomerContact { get; set; }
        public IList<string> EmployeeTaskIds { get; set; }
        public IList<TaskDetails> EmployeeTasks { get; set; }

        // Start PBI 73281: search option booking
        public string ReservationId { get; set; }
        public string BookingName { get; set; }
        public string ActivityName { get; set; }
        // End PBI 73281: search option booking
        #endregion

        #region Calculated Properties
        public string RentalTitle
        {
            get
            {
                return AppResource.RentalNo +" " + this.RentalNo;
            }
        }
        // Start PBI 73281: search option booking
        public bool IsTask
        {
            get
            {
                // Any attached task counts; unlike BookingOverview.IsTask, there is no check
                // against the signed-in employee.
                return this.EmployeeTasks != null && this.EmployeeTasks.Count > 0;
            }
        }

        public bool IsBooking
        {
            get
            {
                // Depends only on ActivityName; ReservationId and BookingName are not consulted.
                return !string.IsNullOrEmpty(this.ActivityName);
            }
        }

        // End PBI 73281: search option booking

        public bool IsShowCustomer
        {
            get
            {
                return Customer != null;
            }
        }

        public bool ShowCustomerInfo
        {
            get
            {
                // Stricter than IsShowCustomer: the customer must exist and the employee setting
                // must allow customer details.
                return Customer != null && App.Employee.TaskflowShowCustomerDetails;
            }
        }

        public bool IsShowContacts
        {
            get
            {
                return CustomerContact != null;
            }
        }
        public bool IsShowAmount
        {
            get
            {
                // Tests the value returned by TotalAmount, not the raw field, and is false
                // whenever the employee's TaskflowHidePrices setting is on.
                return TotalAmount != null && !App.Employee.TaskflowHidePrices;
            }
        }
        public bool IsShowComment
        {
            get
            {
                return !string.IsNullOrWhiteSpace(Comment);
            }
        }
        public bool IsShowRentalLocation
        {
            get
            {
                return !string.IsNullOrWhiteSpace(RentalLocation);
            }
        }
        public string TimeSlot
        {
            get
            {
                return this.StartDateTime.ToString("HH:mm") + "\n|\n" + this.EndDateTime.ToString("HH:mm");
            }
        }
        public string TimeSlotDetail
        {
            get
            {
                // In a custom format string '/' becomes the culture's date separator, so Replace
                // turns a '-' separator back into '/' to keep a fixed dd/MM/yyyy look.
                return this.StartDateTime.ToString("dd/MM/yyyy HH:mm").Replace('-', '/') + " - " + this.EndDateTime.ToString("dd/MM/yyyy HH:mm").Replace('-', '/');
            }
        }
        public bool IsShowRentalArticle
        {
            get
            {
                return RentalOrderLines != null && RentalOrderLines.Count > 0;
            }
        }
        public string RentalStatus
        {
            get
            {
                // 0 gives the new-order text, 1 gives approved, and every other value, negative
                // ones included, gives refused.
                switch (this.RentalAdministrativeStatus)
                {
                    case 0:
                        return AppResource.NewOrder;
                    case 1:
                        return AppResource.Approved;
                    default:
                        return AppResource.Refused;
                }
            }
        }
        public string RentalIcon
        {
            get
            {
                // Uses the same cases as RentalStatus, so status text and icon name agree; e.g. 1
                // gives ic_approved.
                switch (this.RentalAdministrativeStatus)
                {
                    case 0:
                        return "ic_new_order";
                    case 1:
                        return "ic_approved";
                    default:
                        return "ic_refused";
                }
            }
        }

        public string TaskLbl
        {
            get
            {
                // Sentence-cases the Tasks resource text and appends a colon and a space for use
                // as a label.
                return Common.GetSentenceCase(AppResource.Tasks) + ": ";
            }
        }

        public string BookingLbl
        {
            get
            {
                return Common.GetSentenceCase(AppResource.Reservation) + ": ";
            }
        }

        #endregion

        public bool Equals(Rental rental)
        {
            if (rental == null) return false;
            if (Object.ReferenceEquals(this, rental)) return true;
            // After the null and same-instance shortcuts, compares RentalNo with ordinal string
            // equality; two rentals with null RentalNo are equal.
            return string.Equals(this.RentalNo, rental.RentalNo);
        }

        public override int GetHashCode()
        {
            // Hashes only RentalNo, with 0 for null, so rentals that are equal under Equals share
            // a hash code.
            int hashRentalNo = this.RentalNo == null ? 0 : RentalNo.GetHashCode();
            return hashRentalNo;
        }

    }
}
