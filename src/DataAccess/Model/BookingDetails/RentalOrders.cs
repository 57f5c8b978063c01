/*
 * Holds one line of a rental order, with its period, quantity, description and amount, and formats
 * the period and price for display. The price is hidden when the signed-in employee's
 * TaskflowHidePrices setting is on.
 */
using System;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.UI.View;
using Xamarin.Essentials;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingDetails
{
    public class RentalOrders
    {
        #region Properties
        public string Id { get; set; }
        public string RentalOrderId { get; set; }
        public string RentalNo { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public string Quantity { get; set; }
        public string Description { get; set; }
        string _amount;
        public string Amount
        {
            get
            {
                // Returns App.GetCurrencySymbol applied to the raw value kept in _amount, on each
                // read.
                return App.GetCurrencySymbol(_amount);
            }
            set
            {
                _amount = value;
            }
        }

        #endregion

        #region Calculate Prooperty
        public string From
        {
            get
            {
                // Day, abbreviated month name, four-digit year, a comma and the 24-hour time,
                // formatted in the current culture.
                return StartDateTime.ToString("dd MMM yyyy, HH:mm");
            }
        }
        public string TO
        {
            get
            {
                return EndDateTime.ToString("dd MMM yyyy, HH:mm");
            }
        }
        public bool IsShowAmount
        {
            get
            {
                return Amount != null && !App.Employee.TaskflowHidePrices;
            }
        }
        #endregion
    }
}
