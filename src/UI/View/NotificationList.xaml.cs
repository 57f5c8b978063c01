/*
 * Lists notifications and opens the task or booking each one refers to. The constructor refreshes
 * notifications, binds the page to a NotificationListViewModel and keeps the app's notification
 * database. A tap marks the item read in that database, then either pushes a detail page or shows
 * a toast when the target is gone; the view model's UpdateCommand is re-run in both cases. The
 * _flagGesture field blocks further taps until a tap ends with a toast or the page appears again.
 */
using System;
using System.Collections.Generic;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class NotificationList : ContentPage
    {

        private readonly NotificationDb _notificationDb;
        private readonly NotificationListViewModel _oModel;
        private IAnalyticsService _analytics;
        private PullNotificationManager _pullNotificationManager;
        /// <summary>
        /// Starts true and is cleared on the first tap, so a second tap cannot push another page
        /// while the first one is opening.
        /// </summary>
        private bool _flagGesture = true;

        public NotificationList()
        {
            InitializeComponent();
            _pullNotificationManager = new PullNotificationManager();
            _pullNotificationManager.GetNotifications(true); //Refresh Notification when user access notification list Page
            _analytics = DependencyService.Get<IAnalyticsService>();
            _oModel = new NotificationListViewModel();
            BindingContext = _oModel;
            _notificationDb = App.NotificationDb;
            MessagingCenter.Send("List", "UpdateNoNotification", "1");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _analytics.Track(EnumAnalytics.NotificationListPage);
            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_OPEN, "NotificationPage");
            _flagGesture = true;
            // An UpdateNotification message from any string sender re-runs the view model's
            // UpdateCommand while this page is registered.
            MessagingCenter.Subscribe<string, string>(this, "UpdateNotification", UpdateNotification);

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_CLOSE, "NotificationPage");
        }

        protected override bool OnBackButtonPressed()
        {      
            if (Navigation.NavigationStack.Count > 1)
                Navigation.PopAsync();
            //In case of push notification user is redirected to Notification list
            else
                ((App)Application.Current).ChangePage(Common.GetDefaultHomePage());
            //Return true because we don't want to exit the page when is the only one in stack   
            return true;
        }
        private void ListItem_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Double taps are ignored here. After a successful navigation the flag stays false and
            // is set back in OnAppearing when the user returns.
            if (!_flagGesture) 
                return;
            _flagGesture = false;
            Common.DisplayLoader(true);
            if (!(e.Item is DataAccess.Model.Notification.Notification item))
                return;
            
            // The item itself is marked read, and UpdateIsRead stores the change by Id, even when
            // the item was already read.
            if (item.IsRead == 0)
            {
                item.IsRead = 1;
            }
            _notificationDb.UpdateIsRead(item.Id);

            // Task and task-attachment notifications lead to a task. Every other type is treated
            // as a booking and is opened by ReservationId.
            if (item.NotificationType.Equals(NotificationType.Task.GetDescription()) || item.NotificationType.Equals(NotificationType.TaskAttachment.GetDescription()))
            {
                // A deleted item, or a Type of 2 for tasks, ends here. The flag and the loader are
                // reset because no page will appear to reset them.
                if (item.IsDeleted == 1 || item.Type == 2)
                {
                    Common.ShowToast(AppResource.CouldNotOpenDeleted, 2);
                    _flagGesture = true;
                    _oModel.UpdateCommand.Execute(null);
                    Common.DisplayLoader(false);
                }
                else
                {
                    Navigation.PushAsync(new TaskDetailPage(item.TaskId));
                    _oModel.UpdateCommand.Execute(null);
                    _analytics.Track(EnumAnalytics.NotificationListPage, "Notification redirection", item.NotificationType.Equals(NotificationType.Task.GetDescription()) ? "Notification list to Task Details" : "Notification list to Task Comment");
                }
            }
            else
            {
                if (item.IsDeleted == 1 || item.Type == 4)
                {
                    Common.ShowToast(AppResource.CouldNotOpenDeletedBooking, 2);
                    _flagGesture = true;
                    _oModel.UpdateCommand.Execute(null);
                    Common.DisplayLoader(false);
                }
                else
                {
                    Navigation.PushAsync(new BookingDetailPage(item.ReservationId));
                    _oModel.UpdateCommand.Execute(null);
                    _analytics.Track(EnumAnalytics.NotificationListPage, "Notification redirection", item.NotificationType.Equals(NotificationType.Reservation.GetDescription()) ? "Booking list to Task Details" : "Booking list to Task Comment");
                }
            }
            
            // Clearing the selection removes the row highlight after the tap.
            listNotification.SelectedItem = null;
        }
        private void UpdateNotification(string oModel, string message)
        {
            _oModel.UpdateCommand.Execute(null);
        }
    }
}
