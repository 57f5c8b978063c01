/*
 * Holds one comment or attachment on a reservation and derives display values from its dates and
 * author. ModificationDate counts as unset when it formats as midnight on the first of January,
 * which is how the default DateTime value formats. Every derived time then falls back to
 * CreationDate.
 */
using System;
using Newtonsoft.Json;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskComment;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingComment
{
    using Common = BELLERA.BRIRITRO.TaskFlow.Core.Common;

    public class BookingCommentDetail
    {

        #region Properties
        public string ReservationId { get; set; }
        public string Id { get; set; }
        public string Description { get; set; }
        public string Comment { get; set; }
        public Attachment Attachment { get; set; }
        public string EmployeeId { get; set; }
        public Name EmployeeName { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime ModificationDate { get; set; }
        #endregion

        #region Calculated Properties
        public DateTime DateToCompare
        {
            // Only hour, minute, day and month are compared, so midnight on the first of January
            // of any year counts as unmodified and CreationDate is returned.
            get { return ModificationDate.ToString("HH:mm dd-MM").Equals("00:00 01-01") ? CreationDate : ModificationDate; }
        }

        public string FileName { get { return Attachment?.FileName; } }
        public string CommentDisplayTime
        {
            get
            {
                // Same unset test as DateToCompare, so the relative time from Common.TimeAgo is
                // based on the creation date for unedited comments.
                return ModificationDate.ToString("HH:mm dd-MM").Equals("00:00 01-01") ? Common.TimeAgo(CreationDate, false) : Common.TimeAgo(ModificationDate, false);
            }
        }
        public string FullDisplayTime
        {
            get
            {
                // Gives the day, the abbreviated month in the culture from Common.GetCulturalInfo
                // and a two-digit year, then ' @ ' and the 24-hour time, of whichever date
                // DateToCompare would pick.
                return ModificationDate.ToString("HH:mm dd-MM").Equals("00:00 01-01") ? CreationDate.ToString("dd MMM yy", Common.GetCulturalInfo()) + " @ " + CreationDate.ToString("HH:mm") : ModificationDate.ToString("dd MMM yy", Common.GetCulturalInfo()) + " @ " + ModificationDate.ToString("HH:mm");
            }
        }
        public string FullName
        {
            get
            {
                // A missing author gives an empty string instead of a name.
                return EmployeeName == null ? string.Empty : EmployeeName.First + " " + EmployeeName.Last;
            }
        }

        public bool IsCommentEdited
        {
            get
            {
                return !ModificationDate.ToString("HH:mm dd-MM").Equals("00:00 01-01");
            }
        }
        #endregion
    }
}
