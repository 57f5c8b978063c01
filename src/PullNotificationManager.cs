/*
 * Pulls the current employee's notifications from the server for the time window since the last
 * sync, filters them against the user's notification settings and stores the accepted ones in the
 * local notification database. GetNotifications drives the flow: GetLastSyncDate supplies the
 * start of the window, ShouldStoreInDB decides for each item, and FlagDeletedNotification marks
 * the related task or booking rows when an item is a deletion notice. Afterwards, on the main
 * thread, it posts a MessagingCenter message saying whether anything was stored, moves
 * LastSyncDate to the request time only when no item threw, and prunes old notifications. The
 * _shouldUpdateSyncTime flag carries the "something stored" result from the loop to that
 * main-thread step.
 */
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Notification;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager;
using BELLERA.BRIRITRO.TaskFlow.UI.View;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow
{
    public class PullNotificationManager
    {
        /// <summary>
        /// Static, so all instances share the database reference, and each construction overwrites
        /// it with App.NotificationDb.
        /// </summary>
        private static NotificationDb _notificationDb;
        /// <summary>
        /// Set in the loop once an item is stored and read by the main-thread step to choose
        /// between the two MessagingCenter messages.
        /// </summary>
        private bool _shouldUpdateSyncTime = false;

        public PullNotificationManager()
        {
            _notificationDb = App.NotificationDb;
        }

        /// <summary>
        /// The HTTP request and the database writes run synchronously on the calling thread. Only
        /// the message, the sync-time write and the pruning are queued to the main thread.
        /// isFromNotificationPage suppresses only the message; the sync-time write and the pruning
        /// still run.
        /// </summary>
        public void GetNotifications(bool isFromNotificationPage = false)
        {
            // Captured once so the same instant ends the request window and later becomes the
            // stored LastSyncDate, leaving no gap between pulls.
            DateTime currentTime = DateTime.Now;
            DateTime lastSyncDate = GetLastSyncDate();

            // Caps the window at seven days. For example, a stored sync from 20 days ago is
            // replaced by exactly seven days before now. An early or default stored date lands
            // here as well.
            if (lastSyncDate < currentTime.AddDays(-7))
            {
                App.EventLogManager.AddLog(TracingEvent.EXCEPTION, "Notification from date: older than 7 day");
                lastSyncDate = currentTime.AddDays(-7);
            }

            // From starts one minute before the last sync so that items stamped at the boundary
            // are not missed, which means items in that minute come back and reach
            // SaveNotification again. Both bounds are local times with no offset. ShouldStoreInDB
            // checks the four Include settings again for each item.
            NotificationListRequest notificationListRequest = new NotificationListRequest()
            {
                EmployeeId = App.Employee?.EmployeeId,
                From = string.Format("{0:yyyy-MM-ddTHH:mm:ss}", lastSyncDate.AddMinutes(-1)),
                Until = string.Format("{0:yyyy-MM-ddTHH:mm:ss}", currentTime),
                IncludeTask = Convert.ToBoolean(Core.Properties.GetApplicationProperty("TaskNoti", false)),
                IncludeTaskAttachment = Convert.ToBoolean(Core.Properties.GetApplicationProperty("TaskCommentNoti", false)),
                IncludeReservation = Convert.ToBoolean(Core.Properties.GetApplicationProperty("BookingNoti", false)),
                IncludeReservationAttachment = Convert.ToBoolean(Core.Properties.GetApplicationProperty("BookingCommentNoti", false))
            };

            // This call blocks. A null response or a null EmployeeNotifications list ends the
            // method here, so no message is sent, LastSyncDate is kept and no pruning runs.
            NotificationListResponse objNotificationListResponse = ServiceManager.GetInstance().HttpRequest<NotificationListResponse>(SoapMethod.GetEmployeeNotifications, notificationListRequest, HttpMethod.GET, null);
            var notificationList = objNotificationListResponse?.EmployeeNotifications;

            if (notificationList == null)
                return;

            // Starts true and is cleared only in the catch. It decides whether LastSyncDate moves
            // forward.
            bool isEveryItemHandled = true;
            try
            {
                foreach (var employeeNotification in notificationList)
                {
                    // Copies the server item into a local row. For reservations the end time comes
                    // from Till instead of Until, chosen by comparing the NotificationType string.
                    // IsRead starts at 0, and here IsDeleted is 1 only for Type 2.
                    var notification = new Notification()
                    {
                        Id = employeeNotification.Id,
                        UserId = App.Employee.EmployeeId,
                        NotificationType = employeeNotification.NotificationType,
                        TaskId = employeeNotification.TaskId,
                        TaskAttachmentId = employeeNotification.TaskAttachmentId,
                        ReservationId = employeeNotification.ReservationId,
                        ReservationName = employeeNotification.ReservationName,
                        ReservationAttachmentId = employeeNotification.ReservationAttachmentId,
                        TaskCreationDate = employeeNotification.TaskCreationDate,
                        NotificationDate = employeeNotification.NotificationDate,
                        TaskAttachmentCreationDate = employeeNotification.TaskAttachmentCreationDate,
                        ReservationCreationDate = employeeNotification.ReservationCreationDate,
                        ReservationAttachmentCreationDate = employeeNotification.ReservationAttachmentCreationDate,
                        From = employeeNotification.From,
                        Until = employeeNotification.NotificationType.Equals(NotificationType.Reservation.GetDescription()) ? employeeNotification.Till : employeeNotification.Until,
                        ModificationDate = employeeNotification.ModificationDate,
                        Status = employeeNotification.Status,
                        Type = employeeNotification.Type,
                        EmployeeId = employeeNotification.CreatedBy?.Id,
                        CreatedBy = employeeNotification.CreatedBy != null ? employeeNotification.CreatedBy.Name.First + " " + employeeNotification.CreatedBy.Name.Last : string.Empty,
                        CustomerName = employeeNotification.CustomerName != null ? employeeNotification.CustomerName.CustomerFullName : string.Empty,
                        WorkType = employeeNotification.WorkType?.Name,
                        TaskWorkType = employeeNotification.TaskWorkType?.Name,
                        PlaceId = employeeNotification.PlaceId,
                        PlaceName = employeeNotification.PlaceName,
                        InfrastructureId = employeeNotification.InfrastructureId,
                        InfrastructureName = employeeNotification.InfrastructureName,
                        IsRead = 0,
                        IsDeleted = employeeNotification.Type == 2 ? 1 : 0,
                        PictureUri = employeeNotification.CreatedBy?.PictureUri,
                        CustomerPictureUri = employeeNotification.CustomerPictureUri,
                        ReservationIsOptional = employeeNotification.ReservationIsOptional
                    };

                    // Picks the avatar letter. Reservation notices with Type 0 use the customer
                    // name, and all others use the creator's name. A blank name falls back to the
                    // unknown-user resource. For example, a CreatedBy of "  first last" trims to
                    // "first last" and gives "F".
                    notification.InitialLetter = employeeNotification.NotificationType.Equals(NotificationType.Reservation.GetDescription()) && employeeNotification.Type == 0 ? (!string.IsNullOrWhiteSpace(notification.CustomerName) ? notification.CustomerName.Trim().Substring(0, 1) : AppResource.UnknownUser.Trim().Substring(0, 1)).ToUpper() : (!string.IsNullOrWhiteSpace(notification.CreatedBy) ? notification.CreatedBy.Trim().Substring(0, 1) : AppResource.UnknownUser.Trim().Substring(0, 1)).ToUpper();
                    // Computed from the initial alone, so it has to come after InitialLetter is
                    // set.
                    notification.ProfileColor = Common.GetCircleColor(notification.InitialLetter);

                    // Skipped items don't clear isEveryItemHandled, so filtering never holds back
                    // LastSyncDate.
                    if (!ShouldStoreInDB(notification))
                    {
                        continue;
                    }

                    // Waits for the save, so a deletion notice read in the same pass flags the
                    // matching task or booking rows after their own copies are stored.
                    _notificationDb.SaveNotification(notification)?.Wait();
                    FlagDeletedNotification(notification);
                    // Stays set for the main-thread step, which then sends "UpdateNotification"
                    // instead of "UpdateNoNotification".
                    _shouldUpdateSyncTime = true;

                    // Created here when nothing has set the shared list yet, so the Contains check
                    // below can't hit a null list.
                    if (App.NotificationIds == null)
                    {
                        App.NotificationIds = new List<string>();
                    }

                    // For an id already listed in App.NotificationIds, the freshly saved row is
                    // marked read and the id is removed from the list.
                    if (App.NotificationIds.Contains(employeeNotification.Id))
                    {
                        App.NotificationDb.UpdateIsRead(employeeNotification.Id);
                        App.NotificationIds.Remove(employeeNotification.Id);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop and the remaining items are not stored, so
                // LastSyncDate stays and the next pull asks for the same window again.
                isEveryItemHandled = false;
                Logger.Log("Error in GetListData : ", ex);
            }

            // Queued to the main thread, so callers can't rely on the message, sync-time write or
            // pruning having happened when GetNotifications returns.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!isFromNotificationPage)
                {
                    if (_shouldUpdateSyncTime)
                    {
                        // The count is the raw server list size as a string and includes items
                        // that ShouldStoreInDB filtered out.
                        MessagingCenter.Send("PullNotificationManager", "UpdateNotification", Convert.ToString(notificationList.Count));
                        _shouldUpdateSyncTime = false;
                    }
                    else
                    {
                        // Sent when nothing was stored, for example when every item was the user's
                        // own or was filtered out, with the same raw count.
                        MessagingCenter.Send("PullNotificationManager", "UpdateNoNotification", Convert.ToString(notificationList.Count));
                    }
                }

                if (isEveryItemHandled)
                {
                    // Stores the request's end time, so the next pull starts one minute before it.
                    // A failed write is only logged, and the next pull then repeats the same
                    // window.
                    bool isSuccess = Core.Properties.SetApplicationProperty("LastSyncDate", currentTime, false);

                    if (!isSuccess)
                    {
                        App.EventLogManager.AddLog(TracingEvent.EXCEPTION, "Notification from date:" + currentTime.ToString());
                    }
                }

                // Runs whether or not LastSyncDate moved.
                _notificationDb.DeleteOlderNotification();
            });
        }

        /// <summary>
        /// Decides by type whether the notice is a deletion: Type 2 for task and task-comment
        /// notices, Type 4 for every other NotificationType. It overwrites IsDeleted on the passed
        /// object, and for a deletion it marks the related task (by TaskId) or booking (by
        /// ReservationId) in the database. For example, a reservation notice with Type 2 is not a
        /// deletion here, but one with Type 4 is.
        /// </summary>
        private void FlagDeletedNotification(Notification notification)
        {
            if (notification.NotificationType.Equals(NotificationType.Task.GetDescription()) || notification.NotificationType.Equals(NotificationType.TaskAttachment.GetDescription()))
            {
                notification.IsDeleted = notification.Type == 2 ? 1 : 0;
            }
            else
            {
                notification.IsDeleted = notification.Type == 4 ? 1 : 0;
            }

            if (notification.IsDeleted == 1)
            {
                if (notification.NotificationType.Equals(NotificationType.Task.GetDescription()) || notification.NotificationType.Equals(NotificationType.TaskAttachment.GetDescription()))
                {
                    _notificationDb.UpdateDeletedTask(notification.TaskId);
                }
                else
                {
                    _notificationDb.UpdateDeletedBooking(notification.ReservationId);
                }
            }
        }

        /// <summary>
        /// Rejects notices the current user created. The static Equals call is used, so two null
        /// ids also count as a match. Task and task-comment notices pass when their setting is on.
        /// Booking and booking-comment notices also need ShowBooking and, when a place list exists,
        /// a visible place matching PlaceId. Every other case returns false. The settings and the
        /// Places JSON are read again for every notification.
        /// </summary>
        private bool ShouldStoreInDB(Notification notification)
        {
            if (Equals(notification.EmployeeId, App.Employee.EmployeeId))
            {
                return false;
            }

            bool showBooking = Convert.ToBoolean(Core.Properties.GetApplicationProperty("ShowBooking", false));
            // When this list comes out null, the booking checks below apply no place filter.
            var places = Newtonsoft.Json.JsonConvert.DeserializeObject<List<DataAccess.Model.Infrastructure.Place>>(
                            Convert.ToString(Core.Properties.GetApplicationProperty("Places", false)));

            if (notification.NotificationType.Equals(NotificationType.Task.GetDescription()) && Convert.ToBoolean(Core.Properties.GetApplicationProperty("TaskNoti", false)))
            {
                return true;
            }
            else if (notification.NotificationType.Equals(NotificationType.TaskAttachment.GetDescription()) && Convert.ToBoolean(Core.Properties.GetApplicationProperty("TaskCommentNoti", false)))
            {
                return true;
            }
            else if (showBooking && notification.NotificationType.Equals(NotificationType.Reservation.GetDescription()) && Convert.ToBoolean(Core.Properties.GetApplicationProperty("BookingNoti", false)))
            {
                // For example, with place A shown and place B hidden, a booking at B is dropped
                // and a booking at A is kept.
                return places == null || places.Where(p => p.IsShow).Any(p => p.Id == notification.PlaceId);
            }
            else if (showBooking && notification.NotificationType.Equals(NotificationType.ReservationAttachment.GetDescription()) && Convert.ToBoolean(Core.Properties.GetApplicationProperty("BookingCommentNoti", false)))
            {
                return places == null || places.Where(p => p.IsShow).Any(p => p.Id == notification.PlaceId);
            }

            return false;
        }

        /// <summary>
        /// Tries the "dd/MM/yyyy hh:mm tt" text form first (12-hour clock with an AM/PM marker,
        /// current culture because the provider is null). On any parse failure it falls back to
        /// Convert.ToDateTime, which also returns a stored DateTime unchanged. If the fallback
        /// throws too, the exception reaches GetNotifications.
        /// </summary>
        private DateTime GetLastSyncDate()
        {
            try
            {
                return DateTime.ParseExact(Convert.ToString(Core.Properties.GetApplicationProperty("LastSyncDate", false)), "dd/MM/yyyy hh:mm tt", null);
            }
            catch (Exception)
            {
                return Convert.ToDateTime(Core.Properties.GetApplicationProperty("LastSyncDate", false));
            }
        }
    }
}
