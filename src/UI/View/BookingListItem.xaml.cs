/*
 * Fills a booking list cell's times, place, icons, name and status colour from a BookingOverview
 * each time its binding context changes.
 */
using System;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class BookingListItem
    {
        public BookingListItem()
        {
            InitializeComponent();
        }

        #region Protected Methods

        /// <summary>
        /// Every shown field is reassigned on each call, so a cell given a new booking keeps
        /// nothing from the previous one.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var BookingItem = BindingContext as DataAccess.Model.Booking.BookingOverview;
            // A null or non-BookingOverview context returns early and leaves the earlier values on
            // screen.
            if (BookingItem == null) return;

            this.timeSlotStart.Text = BookingItem.StartTime;
            this.timeSlotEnd.Text = BookingItem.EndTime;
            this.imageBooking.IsVisible = BookingItem.IsTask;
            this.labelPlace.Text = BookingItem.PlaceName;
            labelPlace.IsVisible = BookingItem.IsPlaceAvailable;
            this.imagePlace.IsVisible = BookingItem.IsPlaceAvailable;
            this.imageComments.IsVisible = BookingItem.HasAttachments;

            // Branch order sets priority: an ended booking gets the first colour even if invoiced
            // or optional, and invoiced and ordinary bookings share one colour.
            if (BookingItem.EndDateTime < DateTime.Now)
            {
                optionalBooking.BackgroundColor = Color.FromHex("#fcc110");
            }
            else if (BookingItem.HasBeenInvoiced)
            {
                optionalBooking.BackgroundColor = Color.FromHex("#00AF48");
            }
            else if (BookingItem.IsOptionalReservation)
            {
                optionalBooking.BackgroundColor = Color.FromHex("#1097d9");
            }
            else
            {
                optionalBooking.BackgroundColor = Color.FromHex("#00AF48");
            }

            this.labelName.Text = BookingItem.ReservationDisplayName;
        }

        #endregion
    }
}
