using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Notification;
using BELLERA.BRIRITRO.TaskFlow.UI.View;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.ViewModel
{
    /// <summary>
    /// View model for the notification list: the stored notifications of the signed-in employee,
    /// newest first.
    /// </summary>
    public class NotificationListViewModel : BaseViewModel
    {
        private readonly NotificationDb _notificationDb;
        private ObservableCollection<Notification> _notificationList;

        /// <summary>
        /// Constructor
        /// </summary>
        public NotificationListViewModel()
        {
            _notificationDb = App.NotificationDb;
            UpdateCommand = new Command(UpdateNotificationList);
            UpdateNotificationList();
        }

        /// <summary>
        /// Reloads the list from the notification store.
        /// </summary>
        public ICommand UpdateCommand { get; set; }

        /// <summary>
        /// Gets or sets the notification list.
        /// </summary>
        public ObservableCollection<Notification> NotificationList
        {
            get { return _notificationList; }
            set
            {
                _notificationList = value;
                OnPropertyChanged(nameof(NotificationList));
            }
        }

        /// <summary>
        /// Reads the rows stored for the signed-in employee; the list is replaced on the main
        /// thread, since the message that asks for a reload can come from a worker thread.
        /// </summary>
        private void UpdateNotificationList()
        {
            var notifications = _notificationDb.GetNotificationList().Result
                .Where(n => n.UserId == App.Employee?.EmployeeId)
                .OrderByDescending(n => n.NotificationDate)
                .ToList();
            Device.BeginInvokeOnMainThread(() => NotificationList = new ObservableCollection<Notification>(notifications));
        }
    }
}
