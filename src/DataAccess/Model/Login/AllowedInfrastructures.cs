/*
 * Describes one infrastructure that an employee may use, as listed in
 * Employee.TaskflowAllowedInfrastructures. It includes the online-reservation window and the
 * minimum and maximum booking dates, and it keeps location, division and images as untyped
 * objects.
 */
using System;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login
{
    public class AllowedInfrastructures
    {
        public string Type { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public object Location { get; set; }
        public string Comment { get; set; }
        public DateTime LastChanged { get; set; }
        public object Division { get; set; }
        public bool CreateOnlineReservation { get; set; }
        public DateTime CreateOnlineReservationFrom { get; set; }
        public DateTime CreateOnlineReservationTo { get; set; }
        public object Image { get; set; }
        public object ImageUrl { get; set; }
        public DateTime MinBookingDate { get; set; }
        public DateTime MaxBookingDate { get; set; }
    }
}
