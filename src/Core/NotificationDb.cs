using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Notification;
using SQLite;
using Xamarin.Forms;
using System.Linq;

namespace BELLERA.BRIRITRO.TaskFlow.Core
{

    public class NotificationDb
    {
        readonly SQLiteAsyncConnection _database;


        public NotificationDb()
        {
            try
            {


                _database = DependencyService.Get<IFileHelper>().DbConnection();
                // Blocks until the table exists. A failure here is swallowed, so _database can
                // stay null and later calls then throw NullReferenceException.
                _database.CreateTableAsync<Notification>().Wait();
            }
            catch (Exception ex)
            {
                string val = ex.Message;
            }
        }


        /// <summary>
        /// Gets the notification list.
        /// </summary>
        /// <returns>The notification list.</returns>
        public Task<List<Notification>> GetNotificationList()
        {
            return _database.Table<Notification>().ToListAsync();
        }

        /// <summary>
        /// Gets the unread notifications.
        /// </summary>
        /// <returns>The unread notifications.</returns>
        public Task<List<Notification>> GetUnreadNotificationsAsync()
        {
            return _database.QueryAsync<Notification>("SELECT * FROM [Notification] WHERE [isRead] = 0");
        }

        /// <summary>
        /// Marks all as read.
        /// </summary>
        /// <returns>The all as read.</returns>
        public Task<List<Notification>> MarkAllAsRead()
        {
            // This updates every row, with no filter by user. Because an UPDATE returns no rows,
            // the resulting list is empty.
            return _database.QueryAsync<Notification>("UPDATE [Notification] Set isRead  = ? ", 1);
        }
        /// <summary>
        /// Gets the notification by identifier.
        /// </summary>
        /// <returns>The notification by identifier.</returns>
        /// <param name="id">Identifier.</param>
        public Task<Notification> GetNotificationById(string id)
        {
            return _database.Table<Notification>().Where(i => i.Id == id).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Saves the notification.
        /// </summary>
        /// <returns>The notification.</returns>
        /// <param name="item">Item.</param>
        public Task<int> SaveNotification(Notification item)
        {
            // A null or empty Id returns a null Task and not a completed one, so awaiting the
            // result throws. A null item throws here.
            if (!string.IsNullOrEmpty(item.Id))
            {
                // Blocks on the lookup. The stored IsRead flag is kept so an incoming copy does
                // not reset a notification that was already read.
                Notification noti = GetNotificationById(item.Id).Result;
                if (noti != null)
                {
                    item.IsRead = noti.IsRead;
                    return _database.UpdateAsync(item);
                }
                else
                {
                    return _database.InsertAsync(item);
                }


            }
            return null;

        }

        /// <summary>
        /// Deletes the notification asynchronous.
        /// </summary>
        /// <returns>The notification asynchronous.</returns>
        /// <param name="item">Item.</param>
        public Task<int> DeleteNotificationAsync(Notification item)
        {
            return _database.DeleteAsync(item);
        }

        /// <summary>
        /// Gets the unread notification count.
        /// </summary>
        /// <returns>The unread notification count.</returns>
        public async Task<int> GetUnreadNotificationCount()
        {
            int unreadCount = await _database.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM [Notification] WHERE isRead = 0");
            return unreadCount;
        }

        /// <summary>
        /// Deletes the notifications that are 10 days old or older.
        /// </summary>
        public async void DeleteOlderNotification()
        {
            if (UI.View.App.Employee != null)
            {
                await _database.ExecuteAsync("DELETE FROM  [Notification] WHERE [notificationDate] <= ? AND [userId] = ?", DateTime.Now.Date.AddDays(-10), UI.View.App.Employee.EmployeeId);
            }
        }

        /// <summary>
        /// Updates the is read.
        /// </summary>
        /// <param name="itemId">Item identifier.</param>
        public async void UpdateIsRead(string itemId)
        {
            await _database.ExecuteAsync("UPDATE [Notification] Set isRead  = ? WHERE [id] = ?", 1, itemId);
        }



        /// <summary>
        /// Updates the deleted task.
        /// </summary>
        /// <param name="taskId">Task identifier.</param>
        public async void UpdateDeletedTask(string taskId)
        {
            await _database.ExecuteAsync("UPDATE [Notification] Set IsDeleted  = ? WHERE [taskId] = ?", 1, taskId);
        }

        /// <summary>
        /// Updates the deleted booking.
        /// </summary>
        /// <param name="reservationId">Reservation identifier.</param>
        public async void UpdateDeletedBooking(string reservationId)
        {
            await _database.ExecuteAsync("UPDATE [Notification] Set IsDeleted  = ? WHERE [reservationId] = ?", 1, reservationId);
        }
        public async void DropTable()
        {
            await _database.ExecuteAsync("DROP TABLE IF EXISTS [Notification]");
        }

        /// <summary>
        /// True when unread rows exist.
        /// </summary>
        private bool HasUnreadNotifications()
        {
            Task<List<Notification>> unreadList = _database.QueryAsync<Notification>("SELECT id FROM [Notification] WHERE [isRead] = 0");
            if (unreadList.Result.Count > 0)
            {
                return true;
            }
            return false;
        }
    }
}
