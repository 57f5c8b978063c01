/*
 * Response whose ReservationAttachments list holds a reservation's comments and attachments as
 * BookingCommentDetail items, beside the shared CommonResponse fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskComment;
using Xamarin.Essentials;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingComment
{
    public class BookingCommentResponse : CommonResponse
    {
        public IList<BookingCommentDetail> ReservationAttachments { get; set; }
    }
}
