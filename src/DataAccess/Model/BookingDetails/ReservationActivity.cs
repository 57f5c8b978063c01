/*
 * Describes the activity booked on a reservation: name, description, colour and duration, with
 * preparation and clearing times held as DateTime values.
 */
using System;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingDetails
{
    public class ReservationActivity
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Color { get; set; }
        public string Duration { get; set; }
        public DateTime PrepTime { get; set; }
        public DateTime ClearTime { get; set; }
    }
}
