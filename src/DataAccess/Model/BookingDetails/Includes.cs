/*
 * Lists the parts of a reservation query a caller can switch on. These range from reservation
 * kinds, such as optional, serial or deleted ones, to customer, place, infrastructure, activity,
 * contact, image and employee-task data. Every flag is a plain bool, so a new instance has all of
 * them off until set.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingDetails
{
    public class Includes
    {
        public bool OptionalReservations { get; set; }
        public bool SingleReservations { get; set; }
        public bool ReservationsInList { get; set; }
        public bool SerieReservations { get; set; }
        public bool DeletedReservations { get; set; }
        public bool CustomerInfo { get; set; }
        public bool PlaceInfo { get; set; }
        public bool InfrastructureInfo { get; set; }
        public bool ReservationActivityInfo { get; set; }
        public bool ReservedPlaces { get; set; }
        public bool InfrastructureImage { get; set; }
        public bool InfrastructureImageUrl { get; set; }
        public bool Contacts { get; set; }
        public bool SubsidyInfo { get; set; }
        public bool ReservationActivityImage { get; set; }
        public bool ReservationActivityImageUrl { get; set; }
        public bool PersonImage { get; set; }
        public bool PersonImageUrl { get; set; }
        public bool DressingRoomAsChildReservation { get; set; }
        public bool DressingRoomAsMainReservation { get; set; }
        public bool EmployeeTaskIds { get; set; }
    }
}
