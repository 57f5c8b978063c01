/*
 * Holds an article sold on a reservation with its quantity, amount and period, and derives display
 * text and visibility flags for it. The amount passes through App.GetCurrencySymbol on each read
 * and is hidden when the employee's TaskflowHidePrices setting is on.
 */
using System;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.UI.View;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingDetails
{
    public class ReservationArticleSale
    {
        #region Properties

        public Article Article { get; set; }
        public string Id { get; set; }
        public string ReservationId { get; set; }
        public string Quantity { get; set; }
        string _amount;
        public string Amount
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
        public DateTime FromDateTime { get; set; }
        public DateTime ToDateTime { get; set; }
        #endregion

        #region Calculated Properties
        public string From
        {
            get
            {
                return FromDateTime.ToString("dd MMM yyyy, HH:mm");
            }
        }
        public string TO
        {
            get
            {
                return ToDateTime.ToString("dd MMM yyyy, HH:mm");
            }
        }
        public bool IsShowAmount
        {
            get
            {
                return Amount != null && !App.Employee.TaskflowHidePrices;
            }
        }
        public bool IsShowQty
        {
            get
            {
                // Only null hides the quantity; an empty string still counts as present.
                return Quantity != null;
            }
        }
        public string Title
        {
            get
            {
                // Reads Article directly, so Article must be set or this getter throws a
                // NullReferenceException.
                return Article.Name;

            }
        }
        #endregion
    }
}
