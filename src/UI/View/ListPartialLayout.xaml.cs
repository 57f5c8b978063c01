/*
 * Two list views share one tap flow. A tap first checks the network. If it is offline, the
 * selection is cleared and an error toast is shown. If it is online, the tapped item's identifier
 * is passed to a new detail page on the navigation stack, and the selection is cleared.
 */
using Plugin.Toasts;
using BELLERA.BRIRITRO.TaskFlow.Core;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ListPartialLayout : StackLayout
    {
        public ListPartialLayout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adding any child view to this layout clears leftover selections on both lists.
        /// </summary>
        protected override void OnAdded(Xamarin.Forms.View view)
        {
            base.OnAdded(view);
            if(listTask.SelectedItem!=null)
            listTask.SelectedItem = null;
            if(listBooking.SelectedItem!=null)
                listBooking.SelectedItem = null;
        }
        private void ListTask_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (!Common.IsNetworkAvailable())
            {
                (sender as ListView).SelectedItem = null;
                Common.ShowToast(AppResource.NoInternet, ToastNotificationType.Error);
            }
            else
            {
                // A tap without an item does nothing.
                if (e.Item == null)
                    return;
                // Only the task's Id reaches TaskDetailPage. PushAsync is not awaited, so the
                // selection clears right away.
                Navigation.PushAsync(new TaskDetailPage((e.Item as DataAccess.Model.Task.TaskDetails).Id));
                (sender as ListView).SelectedItem = null;
            }
        }

        private void ListBooking_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (!Common.IsNetworkAvailable())
            {
                (sender as ListView).SelectedItem = null;
                Common.ShowToast(AppResource.NoInternet, ToastNotificationType.Error);
            }
            else
            {
                if (e.Item == null)
                    return;
                // This mirrors the task list, but it passes the booking's ReservationId.
                Navigation.PushAsync(new BookingDetailPage((e.Item as DataAccess.Model.Booking.BookingOverview).ReservationId));
                (sender as ListView).SelectedItem = null;
            }
        }
    }
}
