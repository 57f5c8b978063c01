/*
 * Builds the rich text shown for a notification as a Xamarin.Forms FormattedString. Four nested
 * classes, one per notification kind (task, task attachment, reservation, reservation attachment),
 * each expose a static PrepareNotificationMessage that switches on notification.Type and joins
 * localized AppResource phrases with values read from the Notification. Every span uses Roboto at
 * size 14; values taken from the notification are bold and the connecting phrases are regular. The
 * class called decides how a Type number is read: Type 1 yields a status change in the task class
 * but a schedule change in the reservation class. A Type that matches no case in the chosen class
 * produces null.
 */
using System;
using BELLERA.BRIRITRO.TaskFlow.Core;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Notification
{
    /// <summary>
    /// Has no state; the outer class only groups the nested builders, which are called statically
    /// without an instance.
    /// </summary>
    public class NotificationMessage
    {
        public NotificationMessage()
        {
        }

        /// <summary>
        /// Handles Type codes 0 to 6 and reads WorkType, CreatedBy and Status from the
        /// notification.
        /// </summary>
        public class TaskNotification
        {
            /// <summary>
            /// Returns null for any Type outside 0 to 6 because the switch has no default branch; a
            /// null notification throws NullReferenceException at the switch.
            /// </summary>
            public static FormattedString PrepareNotificationMessage(Notification notification)
            {
                // Stays null unless a case below replaces it, and that null is what the method
                // returns for unmatched Types.
                FormattedString notificationMessage = null;
                switch (notification.Type)
                {
                    // Produces WorkType, then HasBeenAssignedBy, then CreatedBy. Spans are
                    // rendered back to back with no separator, so all spacing between the parts
                    // comes from the resource text or from suffixes such as the trailing ". "
                    // appended to CreatedBy.
                    case 0:
                        FormattedString message = new FormattedString();
                        message.Spans.Add(new Span { Text = notification.WorkType, FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        message.Spans.Add(new Span { Text = AppResource.HasBeenAssignedBy, FontFamily = "Roboto", FontSize = 14 });
                        // Appending ". " closes the sentence after the creator's name; every
                        // branch in this file ends with this same suffix.
                        message.Spans.Add(new Span { Text = notification.CreatedBy + ". ", FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        notificationMessage = message;
                        break;
                    // Status change: StatusOf, WorkType, HasBeenChangedTo, the status description,
                    // By, then CreatedBy, giving six spans against three in case 0.
                    case 1:
                        FormattedString message1 = new FormattedString();
                        message1.Spans.Add(new Span { Text = AppResource.StatusOf, FontFamily = "Roboto", FontSize = 14 });
                        message1.Spans.Add(new Span { Text = notification.WorkType, FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        message1.Spans.Add(new Span { Text = AppResource.HasBeenChangedTo, FontFamily = "Roboto", FontSize = 14 });
                        // The raw Status integer is cast without a check. A value outside
                        // TaskBriritroStatus still casts and is passed to GetDescription
                        // unchanged.
                        message1.Spans.Add(new Span { Text = ExtensionMethod.GetDescription((TaskBriritroStatus)notification.Status) + " ", FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        // By gets an explicit trailing space here, unlike phrases such as
                        // HasBeenAssignedBy, which are added unchanged.
                        message1.Spans.Add(new Span { Text = AppResource.By + " ", FontFamily = "Roboto", FontSize = 14 });
                        message1.Spans.Add(new Span { Text = notification.CreatedBy + ". ", FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        notificationMessage = message1;
                        break;
                    // Schedule change, with three fixed parts around the WorkType and CreatedBy
                    // values: ScheduleOf, WorkType, HasBeenChangedBy, CreatedBy.
                    case 5:
                        FormattedString message2 = new FormattedString();
                        message2.Spans.Add(new Span { Text = AppResource.ScheduleOf, FontFamily = "Roboto", FontSize = 14 });
                        message2.Spans.Add(new Span { Text = notification.WorkType, FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        message2.Spans.Add(new Span { Text = AppResource.HasBeenChangedBy, FontFamily = "Roboto", FontSize = 14 });
                        message2.Spans.Add(new Span { Text = notification.CreatedBy + ". ", FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        notificationMessage = message2;
                        break;
                    // Description change, with the same layout as case 5 except that the leading
                    // DescriptionOf phrase gets a space appended.
                    case 6:
                        FormattedString message3 = new FormattedString();
                        message3.Spans.Add(new Span { Text = AppResource.DescriptionOf + " ", FontFamily = "Roboto", FontSize = 14 });
                        message3.Spans.Add(new Span { Text = notification.WorkType, FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        message3.Spans.Add(new Span { Text = AppResource.HasBeenChangedBy, FontFamily = "Roboto", FontSize = 14 });
                        message3.Spans.Add(new Span { Text = notification.CreatedBy + ". ", FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        notificationMessage = message3;
                        break;
                    // Builds exactly the same spans as case 0, so Types 0 and 3 render identical
                    // text.
                    case 3:
                        FormattedString message4 = new FormattedString();
                        message4.Spans.Add(new Span { Text = notification.WorkType, FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        message4.Spans.Add(new Span { Text = AppResource.HasBeenAssignedBy, FontFamily = "Roboto", FontSize = 14 });
                        message4.Spans.Add(new Span { Text = notification.CreatedBy + ". ", FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        notificationMessage = message4;
                        break;
                    // Deletion: WorkType leads, followed by HasBeenDeletedBy and CreatedBy.
                    case 2:
                        FormattedString message5 = new FormattedString();
                        message5.Spans.Add(new Span { Text = notification.WorkType, FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        message5.Spans.Add(new Span { Text = AppResource.HasBeenDeletedBy, FontFamily = "Roboto", FontSize = 14 });
                        message5.Spans.Add(new Span { Text = notification.CreatedBy + ". ", FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        notificationMessage = message5;
                        break;
                    // Here the phrase comes first and the WorkType value follows with a space
                    // appended, then By and CreatedBy: four spans.
                    case 4:
                        FormattedString message6 = new FormattedString();
                        message6.Spans.Add(new Span { Text = AppResource.WorkTypeChanged, FontFamily = "Roboto", FontSize = 14 });
                        message6.Spans.Add(new Span { Text = notification.WorkType + " ", FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        message6.Spans.Add(new Span { Text = AppResource.By + " ", FontFamily = "Roboto", FontSize = 14 });
                        message6.Spans.Add(new Span { Text = notification.CreatedBy + ". ", FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        notificationMessage = message6;
                        break;
                }
                // Either the FormattedString built by the matched case or null.
                return notificationMessage;
            }
        }

        /// <summary>
        /// Handles only Type 0 and Type 1; the actor comes first and the task is named through
        /// TaskWorkType rather than WorkType.
        /// </summary>
        public class TaskAttachmentNotification
        {
            /// <summary>
            /// Any Type other than 0 or 1 leaves the result null.
            /// </summary>
            public static FormattedString PrepareNotificationMessage(Notification notification)
            {
                FormattedString notificationMessage = null;
                switch (notification.Type)
                {
                    // New comment: CreatedBy, HasCommentedOn, then TaskWorkType with the closing
                    // ". ".
                    case 0:
                        FormattedString message = new FormattedString();
                        message.Spans.Add(new Span { Text = notification.CreatedBy, FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        message.Spans.Add(new Span { Text = AppResource.HasCommentedOn, FontFamily = "Roboto", FontSize = 14 });
                        message.Spans.Add(new Span { Text = notification.TaskWorkType + ". ", FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        notificationMessage = message;
                        break;
                    // Updated comment: same three-span layout as case 0, with HasUpdatedCommentOn
                    // as the middle phrase.
                    case 1:
                        FormattedString message1 = new FormattedString();
                        message1.Spans.Add(new Span { Text = notification.CreatedBy, FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        message1.Spans.Add(new Span { Text = AppResource.HasUpdatedCommentOn, FontFamily = "Roboto", FontSize = 14 });
                        message1.Spans.Add(new Span { Text = notification.TaskWorkType + ". ", FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        notificationMessage = message1;
                        break;
                }
                return notificationMessage;
            }
        }

        /// <summary>
        /// Handles Type codes 0 to 5 and reads CustomerName, PlaceName, ReservationName, CreatedBy
        /// and ReservationIsOptional.
        /// </summary>
        public class ReservationNotification
        {
            /// <summary>
            /// Returns null when Type falls outside 0 to 5.
            /// </summary>
            public static FormattedString PrepareNotificationMessage(Notification notification)
            {
                FormattedString notificationMessage = null;
                switch (notification.Type)
                {
                    // The only case that branches on a second field: ReservationIsOptional picks
                    // between two five-span layouts that differ only in their two connecting
                    // phrases. Both start with CustomerName and never use CreatedBy.
                    case 0:
                        if (notification.ReservationIsOptional)
                        {
                            // Optional booking: CustomerName, HasOptionallyBooked, PlaceName,
                            // HasOptionallyBookedFor, ReservationName.
                            FormattedString message = new FormattedString();
                            message.Spans.Add(new Span { Text = notification.CustomerName, FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                            message.Spans.Add(new Span { Text = AppResource.HasOptionallyBooked, FontFamily = "Roboto", FontSize = 14 });
                            message.Spans.Add(new Span { Text = notification.PlaceName, FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                            message.Spans.Add(new Span { Text = AppResource.HasOptionallyBookedFor, FontFamily = "Roboto", FontSize = 14 });
                            message.Spans.Add(new Span { Text = notification.ReservationName + ". ", FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                            notificationMessage = message;
                        }
                        else
                        {
                            // Firm booking: the same order, with HasBooked and For as the
                            // connecting phrases.
                            FormattedString message = new FormattedString();
                            message.Spans.Add(new Span { Text = notification.CustomerName, FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                            message.Spans.Add(new Span { Text = AppResource.HasBooked, FontFamily = "Roboto", FontSize = 14 });
                            message.Spans.Add(new Span { Text = notification.PlaceName, FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                            message.Spans.Add(new Span { Text = AppResource.For, FontFamily = "Roboto", FontSize = 14 });
                            message.Spans.Add(new Span { Text = notification.ReservationName + ". ", FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                            notificationMessage = message;
                        }
                        break;
                    // Schedule change naming both the reservation and the place: ScheduleOf,
                    // ReservationName, At, PlaceName, HasBeenChangedBy, CreatedBy.
                    case 1:
                        FormattedString message1 = new FormattedString();
                        message1.Spans.Add(new Span { Text = AppResource.ScheduleOf, FontFamily = "Roboto", FontSize = 14 });
                        message1.Spans.Add(new Span { Text = notification.ReservationName, FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        message1.Spans.Add(new Span { Text = AppResource.At, FontFamily = "Roboto", FontSize = 14 });
                        message1.Spans.Add(new Span { Text = notification.PlaceName, FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        message1.Spans.Add(new Span { Text = AppResource.HasBeenChangedBy, FontFamily = "Roboto", FontSize = 14 });
                        message1.Spans.Add(new Span { Text = notification.CreatedBy + ". ", FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        notificationMessage = message1;
                        break;
                    // Names only the place; ReservationName is not used here.
                    case 2:
                        FormattedString message2 = new FormattedString();
                        message2.Spans.Add(new Span { Text = AppResource.ActivityAt, FontFamily = "Roboto", FontSize = 14 });
                        message2.Spans.Add(new Span { Text = notification.PlaceName, FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        message2.Spans.Add(new Span { Text = AppResource.HasBeenChangedBy, FontFamily = "Roboto", FontSize = 14 });
                        message2.Spans.Add(new Span { Text = notification.CreatedBy + ". ", FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        notificationMessage = message2;
                        break;
                    // Place change, with the reservation as subject: PlaceOf, ReservationName,
                    // HasBeenChangedBy, CreatedBy.
                    case 3:
                        FormattedString message3 = new FormattedString();
                        message3.Spans.Add(new Span { Text = AppResource.PlaceOf, FontFamily = "Roboto", FontSize = 14 });
                        message3.Spans.Add(new Span { Text = notification.ReservationName, FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        message3.Spans.Add(new Span { Text = AppResource.HasBeenChangedBy, FontFamily = "Roboto", FontSize = 14 });
                        message3.Spans.Add(new Span { Text = notification.CreatedBy + ". ", FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        notificationMessage = message3;
                        break;
                    // Cancellation opens with the reservation name instead of a resource phrase.
                    case 4:
                        FormattedString message4 = new FormattedString();
                        message4.Spans.Add(new Span { Text = notification.ReservationName, FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        message4.Spans.Add(new Span { Text = AppResource.At, FontFamily = "Roboto", FontSize = 14 });
                        message4.Spans.Add(new Span { Text = notification.PlaceName, FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        // CreatedBy follows HasBeenCanceled directly, with no separate By span
                        // between them.
                        message4.Spans.Add(new Span { Text = AppResource.HasBeenCanceled, FontFamily = "Roboto", FontSize = 14 });
                        message4.Spans.Add(new Span { Text = notification.CreatedBy + ". ", FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        notificationMessage = message4;
                        break;
                    // Description change, laid out like the task class's case 6 but naming
                    // ReservationName instead of WorkType.
                    case 5:
                        FormattedString message5 = new FormattedString();
                        message5.Spans.Add(new Span { Text = AppResource.DescriptionOf + " ", FontFamily = "Roboto", FontSize = 14 });
                        message5.Spans.Add(new Span { Text = notification.ReservationName, FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        message5.Spans.Add(new Span { Text = AppResource.HasBeenChangedBy, FontFamily = "Roboto", FontSize = 14 });
                        message5.Spans.Add(new Span { Text = notification.CreatedBy + ". ", FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        notificationMessage = message5;
                        break;
                }
                // Null when no case matched, otherwise the message built above.
                return notificationMessage;
            }
        }

        /// <summary>
        /// Handles only Type 0 and Type 1; the actor comes first and the reservation is named
        /// through ReservationName.
        /// </summary>
        public class ReservationAttachmentNotification
        {
            /// <summary>
            /// Any Type other than 0 or 1 returns null.
            /// </summary>
            public static FormattedString PrepareNotificationMessage(Notification notification)
            {
                FormattedString notificationMessage = null;
                switch (notification.Type)
                {
                    // New comment on a booking: CreatedBy, HasCommentedOnBooking, ReservationName.
                    case 0:
                        FormattedString message = new FormattedString();
                        message.Spans.Add(new Span { Text = notification.CreatedBy, FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        message.Spans.Add(new Span { Text = AppResource.HasCommentedOnBooking, FontFamily = "Roboto", FontSize = 14 });
                        message.Spans.Add(new Span { Text = notification.ReservationName + ". ", FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        notificationMessage = message;
                        break;
                    // Updated comment: the same three-span layout with HasUpdatedCommentOnBooking
                    // as the middle phrase.
                    case 1:
                        FormattedString message1 = new FormattedString();
                        message1.Spans.Add(new Span { Text = notification.CreatedBy, FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        message1.Spans.Add(new Span { Text = AppResource.HasUpdatedCommentOnBooking, FontFamily = "Roboto", FontSize = 14 });
                        message1.Spans.Add(new Span { Text = notification.ReservationName + ". ", FontAttributes = FontAttributes.Bold, FontFamily = "Roboto", FontSize = 14 });
                        notificationMessage = message1;
                        break;
                }
                // Either the message built by the matched case or null.
                return notificationMessage;
            }
        }
    }
}
