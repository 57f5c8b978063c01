/*
 * Carries the filter for a booking detail query. It holds reservation, customer, place and
 * infrastructure ids, optional activity, view and date bounds held as untyped objects, and the
 * Includes and Paging settings from the infrastructure model.
 */
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Infrastructure;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingDetails
{
    public class BookingDetailRequest
    {
        public string ReservationId { get; set; }
        public string CustomerId { get; set; }
        public string PlaceId { get; set; }
        public string InfrastructureId { get; set; }
        public object ReservationActivityId { get; set; }
        public object FromDateTime { get; set; }
        public object ToDateTime { get; set; }
        public Includes Includes { get; set; }
        public Paging Paging { get; set; }
        public object ReservationViewId { get; set; }
        public object CreationDateFrom { get; set; }
        public object CreationDateUntil { get; set; }
        public object LastModifiedDateFrom { get; set; }
        public object LastModifiedDateUntil { get; set; }
    }
}
