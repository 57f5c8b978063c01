/*
 * Response carrying the list of BookingOverview reservations together with the shared
 * CommonResponse fields.
 */
using System.Collections.Generic;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using Newtonsoft.Json;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Booking
{
    public class BookingOverviewResponse : CommonResponse
    {
        public List<BookingOverview> Reservations { get; set; }
    }
}
