/*
 * Stores one notification as a local SQLite row and derives its display text, colors and dates on
 * every read. The NotificationType string picks the branch: task, reservation and task attachment
 * are matched explicitly, and any other value is handled as a reservation attachment. Type refines
 * task messages and chooses between the modification date and the creation date for attachments.
 * DisplayMessage builds the whole sentence, DisplayMessage1 to 3 return its parts separately, and
 * FormattedDisplayMessage hands the object to a per-type message builder.
 */
using System;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login;
using Xamarin.Forms;
using static BELLERA.BRIRITRO.TaskFlow.Core.ExtensionMethod;
using BELLERA.BRIRITRO.TaskFlow.UI.View;
using BELLERA.BRIRITRO.TaskFlow.UI;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Notification
{
    public class Notification
    {
        /// <summary>
        /// Id is the primary key of the local SQLite table, so each stored notification needs a
        /// distinct Id.
        /// </summary>
        [SQLite.PrimaryKey]
        public string Id { get; set; }
        public string UserId { get; set; }
        public string TaskId { get; set; }
        public string TaskAttachmentId { get; set; }
        public string ReservationId { get; set; }
        public Boolean ReservationIsOptional { get; set; }
        public string ReservationName { get; set; }
        public string ReservationAttachmentId { get; set; }
        public DateTime TaskCreationDate { get; set; }
        public DateTime NotificationDate { get; set; }
        public DateTime TaskAttachmentCreationDate { get; set; }
        public DateTime ReservationCreationDate { get; set; }
        public DateTime ReservationAttachmentCreationDate { get; set; }
        public DateTime From { get; set; }
        public DateTime Until { get; set; }
        public DateTime ModificationDate { get; set; }
        /// <summary>
        /// Flags are kept as integers for storage. Only IsRead equal to 1 counts as read, and Type
        /// drives the message and date choices below.
        /// </summary>
        public int IsRead { get; set; }
        public int Status { get; set; }
        public int Type { get; set; }
        public int IsDeleted { get; set; }
        public string CreatedBy { get; set; }
        public string CustomerName { get; set; }
        public string WorkType { get; set; }
        public string TaskWorkType { get; set; }
        public string EmployeeId { get; set; }
        public string PlaceId { get; set; }
        public string PlaceName { get; set; }
        public string InfrastructureId { get; set; }
        public string InfrastructureName { get; set; }
        public string NotificationType { get; set; }
        public string InitialLetter { get; set; }
        public string ProfileColor { get; set; }
        public string CustomerPictureUri { get; set; }
        public string PictureUri { get; set; }
        public Xamarin.Forms.Color BackgroundColor
        {
            get
            {
                // Read notifications get a white background. Any other IsRead value, including the
                // default 0, gets the #EDF7FC tint.
                if (IsRead == 1)
                {
                    return Xamarin.Forms.Color.White;
                }
                return Xamarin.Forms.Color.FromHex("#EDF7FC");
            }
        }
        public string Color
        {
            get
            {
                // A stored ProfileColor wins. Otherwise a color is picked from the CircleColors
                // values by the initial's place in the alphabet.
                if (ProfileColor == null)
                {
                    var arr = Enum.GetValues(typeof(CircleColors));
                    // InitialLetter must be exactly one character, as Convert.ToChar on a string
                    // requires. It is uppercased and offset from A: C gives 2 and picks the third
                    // value, while K gives 10, and 10 % 9 = 1 picks the second.
                    int position = char.ToUpper(Convert.ToChar(InitialLetter)) - 'A';
                    var selectdColor = arr.GetValue(position % 9).ToString();
                    // The chosen value's name is parsed back to the enum, ignoring case, and the
                    // result of GetDescription on it is returned.
                    var circleColor = (CircleColors)Enum.Parse(typeof(CircleColors), selectdColor ?? CircleColors.Green.GetDescription(), true);
                    return circleColor.GetDescription();
                }
                else
                {
                    return ProfileColor;
                }
            }
        }
        public string DisplayDate
        {
            get
            {
                // NotificationType must not be null, because Equals is called on it here and in
                // every display getter below.
                if (NotificationType.Equals(TaskFlow.Core.NotificationType.Reservation.GetDescription()) ||
                    NotificationType.Equals(TaskFlow.Core.NotificationType.Task.GetDescription()))
                {
                    // Reservations and tasks show their From-Until span. A same-day span gives the
                    // day once as dd MMM yy, then the start and end times, such as 09:00 - 11:30.
                    // A span that crosses days repeats the day and time for each end. Month names
                    // follow the current culture, because no format provider is passed.
                    if (From.Date == Until.Date)
                    {

                        var date = From.ToString("dd MMM yy") + ", " + From.ToString("HH:mm") +
                                    " - " + Until.ToString("HH:mm");
                        return date;
                    }
                    else
                    {
                        var date = From.ToString("dd MMM yy") + ", " + From.ToString("HH:mm") +
                                    " - " + Until.ToString("dd MMM yy") + ", " + Until.ToString("HH:mm");
                        return date;
                    }
                }
                else if (NotificationType.Equals(TaskFlow.Core.NotificationType.TaskAttachment.GetDescription()))

                {
                    // Attachments show a single time: ModificationDate when Type is 1, otherwise
                    // the attachment's creation date. The last branch does the same with the
                    // reservation attachment date.
                    return Type == 1 ? ModificationDate.ToString("dd MMM yy, HH:mm") : TaskAttachmentCreationDate.ToString("dd MMM yy, HH:mm");
                }
                else
                {
                    return Type == 1 ? ModificationDate.ToString("dd MMM yy, HH:mm") : ReservationAttachmentCreationDate.ToString("dd MMM yy, HH:mm");
                }
            }
        }
        /// <summary>
        /// Relative age text from Common.TimeAgo for NotificationDate, called with false as its
        /// second argument.
        /// </summary>
        public string DisplayNotiTime => TaskFlow.Core.Common.TimeAgo(NotificationDate, false);
        public string DisplayMessage
        {
            get
            {
                string message;
                if (NotificationType.Equals(TaskFlow.Core.NotificationType.Task.GetDescription()))
                {
                    // Task messages put the work type first and the creator last. Type 0 reads as
                    // assigned, 1 as updated, and any other value as deleted.
                    if (Type == 0)
                    {
                        message = WorkType + AppResource.HasBeenAssignedBy + CreatedBy + ".";
                    }
                    else if (Type == 1)
                    {
                        message = WorkType + AppResource.HasBeenUpdatedBy + CreatedBy + ".";
                    }
                    else
                    {
                        message = WorkType + AppResource.HasBeenDeletedBy + CreatedBy + ".";
                    }
                }
                else if (NotificationType.Equals(TaskFlow.Core.NotificationType.Reservation.GetDescription()))
                {
                    // Reservations name the booked infrastructure, and task comments name the
                    // task's work type.
                    message = CreatedBy + AppResource.BookedThe + InfrastructureName + ".";
                }
                else if (NotificationType.Equals(TaskFlow.Core.NotificationType.TaskAttachment.GetDescription()))
                {
                    message = CreatedBy + AppResource.CommentedTask + TaskWorkType + ".";
                }
                else
                {
                    // Booking comments name the booking, as DisplayMessage3 does.
                    message = CreatedBy + AppResource.CommentedBooking + ReservationName + ".";
                }
                return message;
            }
        }

        public string DisplayMessage1
        {
            get
            {
                // First part of the split message: the work type for tasks, otherwise the creator.
                // It falls back to the UnknownUser resource when CreatedBy is null or empty.
                if (NotificationType.Equals(TaskFlow.Core.NotificationType.Task.GetDescription()))
                {
                    return WorkType;
                }
                return !string.IsNullOrEmpty(CreatedBy) ? CreatedBy : AppResource.UnknownUser;
            }
        }

        public string DisplayMessage2
        {
            get
            {
                // Middle part: the same resource phrase that DisplayMessage uses for each type,
                // with Type choosing assigned, updated or deleted for tasks.
                if (NotificationType.Equals(TaskFlow.Core.NotificationType.Task.GetDescription()))
                {
                    switch (Type)
                    {
                        case 0:
                            return AppResource.HasBeenAssignedBy;
                        case 1:
                            return AppResource.HasBeenUpdatedBy;
                        default:
                            return AppResource.HasBeenDeletedBy;
                    }
                }
                else if (NotificationType.Equals(TaskFlow.Core.NotificationType.Reservation.GetDescription()))
                {
                    return AppResource.BookedThe;
                }
                else if (NotificationType.Equals(TaskFlow.Core.NotificationType.TaskAttachment.GetDescription()))
                {
                    return AppResource.CommentedTask;
                }
                return AppResource.CommentedBooking;
            }
        }
        public string DisplayMessage3
        {
            get
            {
                // Last part, ending in a period: the creator for tasks, the infrastructure for
                // reservations, the work type for task comments, and the reservation name
                // otherwise.
                if (NotificationType.Equals(TaskFlow.Core.NotificationType.Task.GetDescription()))
                {
                    return CreatedBy + ".";
                }
                else if (NotificationType.Equals(TaskFlow.Core.NotificationType.Reservation.GetDescription()))
                {
                    return InfrastructureName + ".";
                }
                else if (NotificationType.Equals(TaskFlow.Core.NotificationType.TaskAttachment.GetDescription()))
                {
                    return TaskWorkType + ".";
                }
                return ReservationName + ".";
            }
        }

        public FormattedString FormattedDisplayMessage
        {
            get
            {
                // Passes this notification to the NotificationMessage builder for its type and
                // returns the FormattedString that the builder produces. As in the other getters,
                // any unmatched type uses the reservation attachment builder.
                if (NotificationType.Equals(TaskFlow.Core.NotificationType.Task.GetDescription()))
                {
                    return NotificationMessage.TaskNotification.PrepareNotificationMessage(this);
                }
                else if (NotificationType.Equals(TaskFlow.Core.NotificationType.TaskAttachment.GetDescription()))
                {
                    return NotificationMessage.TaskAttachmentNotification.PrepareNotificationMessage(this);
                }
                else if (NotificationType.Equals(TaskFlow.Core.NotificationType.Reservation.GetDescription()))
                {
                    return NotificationMessage.ReservationNotification.PrepareNotificationMessage(this);
                }

                return NotificationMessage.ReservationAttachmentNotification.PrepareNotificationMessage(this);
            }
        }
    }
}
