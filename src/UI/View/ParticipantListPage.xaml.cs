/*
 * Keeps a running present and absent tally beside a participant list that
 * ParticipantListPageViewModel drives through messages. The counts start from the Day totals and
 * are recomputed from scratch whenever the full DayParticipants list is published. Otherwise they
 * move by the deltas sent in UpdatePresentCount and UpdateAbsentCount. The participant fetch runs
 * once, on first appearance, and only when a network is available. The search, filter, mark-all
 * and tap handlers only forward to view model commands.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Activities;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Participant;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    /// <summary>
    /// Participants of one activity day: marks presence by tap, by card scan or all at once. The
    /// rows shown come from the view model's "SearchedParticipants" message.
    /// </summary>
    public partial class ParticipantListPage : ContentPage
    {
        private readonly ParticipantListPageViewModel _viewModel;
        /// <summary>
        /// Cleared before the network check, so a first appearance without a network is not retried
        /// on later appearances, such as returning from QRScanPage.
        /// </summary>
        private bool _firstTimeLoad = true;
        /// <summary>
        /// The two counts move in opposite directions by the same amount, so their sum stays the
        /// participant total.
        /// </summary>
        private long _presentCount;
        private long _absentCount;

        public ParticipantListPage(Day dayData, string title)
        {
            InitializeComponent();
            Title = title;
            _viewModel = new ParticipantListPageViewModel(dayData);
            BindingContext = _viewModel;

            // Seeds the labels from the Day totals so counts show before the list arrives.
            _presentCount = dayData.ArrivedParticipants;
            _absentCount = dayData.AbsentParticipants;
            ShowCounts();

            // Subscribed for the page's whole life: a scanned card is handed over while the scan
            // page is still on top, and its result must still reach this page.
            MessagingCenter.Subscribe<ParticipantListPageViewModel, ObservableCollection<ActivityDayParticipant>>(this, "SearchedParticipants", SetParticipants, _viewModel);
            // The last argument limits each subscription to messages from this page's own view
            // model; messages from other instances are ignored.
            MessagingCenter.Subscribe<ParticipantListPageViewModel, int>(this, "UpdatePresentCount", UpdatePresentCount, _viewModel);
            MessagingCenter.Subscribe<ParticipantListPageViewModel, int>(this, "UpdateAbsentCount", UpdateAbsentCount, _viewModel);
            MessagingCenter.Subscribe<ParticipantListPageViewModel, bool>(this, "NoParticipants", NoParticipants, _viewModel);
        }

        /// <summary>
        /// Marks the person of a scanned card present.
        /// </summary>
        public void OnScanCard(Card card)
        {
            // Runs on the caller's thread; any list or count change comes back through the
            // subscribed messages.
            _viewModel.ScanParticiapntCommand.Execute(card);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstTimeLoad)
            {
                _firstTimeLoad = false;
                if (!Common.IsNetworkAvailable())
                {
                    Common.ShowToast(AppResource.NoInternet, 2);
                    return;
                }
                // Executes the fetch command on a worker thread so the UI stays responsive;
                // results arrive as messages.
                await Task.Run(() => _viewModel.FetchParticipantCommand.Execute(null));
            }
        }

        private void SetParticipants(ParticipantListPageViewModel viewModel, ObservableCollection<ActivityDayParticipant> participants)
        {
            // Messages may be sent from worker threads, so label and list updates are moved to the
            // main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // The full list is the one to count from, e.g. after a reload or marking all.
                if (participants == viewModel.DayParticipants && participants != null)
                {
                    // Reference equality means a filtered or searched collection, being a
                    // different instance, leaves the counts alone; e.g. 12 rows with 4 marked
                    // Attendance give 4 present and 8 absent.
                    _presentCount = participants.Count(p => p.Attendance);
                    _absentCount = participants.Count - _presentCount;
                    ShowCounts();
                }
                listParticipants.ItemsSource = participants;
            });
        }

        private void UpdatePresentCount(ParticipantListPageViewModel viewModel, int count)
        {
            // With 10 participants split 3 present and 7 absent, a count of 2 gives 5 and 5;
            // UpdateAbsentCount does the reverse.
            _presentCount += count;
            _absentCount -= count;
            Device.BeginInvokeOnMainThread(ShowCounts);
        }

        private void UpdateAbsentCount(ParticipantListPageViewModel viewModel, int count)
        {
            _absentCount += count;
            _presentCount -= count;
            Device.BeginInvokeOnMainThread(ShowCounts);
        }

        private void NoParticipants(ParticipantListPageViewModel viewModel, bool value)
        {
            // Only the list is cleared; the labels keep their last counts.
            Device.BeginInvokeOnMainThread(() => listParticipants.ItemsSource = null);
        }

        private void ShowCounts()
        {
            labelPresentCount.Text = _presentCount.ToString();
            labelAbsentCount.Text = _absentCount.ToString();
        }

        private void SearchParticipants_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            _viewModel.SearchParticipant.Execute(e.NewTextValue);
        }

        private void Filter_OnClicked(object sender, EventArgs e)
        {
            // StyleId must be exactly "All", "Present" or "Absent"; any other value makes
            // Enum.Parse throw.
            var sorting = (ParticipantSorting)Enum.Parse(typeof(ParticipantSorting), (sender as Button).StyleId);
            _viewModel.FilterParticipants.Execute(sorting);
        }

        private void MarkAll_OnClicked(object sender, EventArgs e)
        {
            // A StyleId of "1" passes true and marks everyone present; any other StyleId passes
            // false.
            _viewModel.MarkAllParticipantCommand.Execute((sender as Button).StyleId == "1");
        }

        private void ListParticipants_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
            // Items that are not ActivityDayParticipant are ignored after the highlight is
            // cleared.
            if (e.Item is ActivityDayParticipant participant)
                _viewModel.UpdateParticipantPresentCommand.Execute(participant);
        }

        private void Scan_OnClicked(object sender, EventArgs e)
        {
            // The network is checked before the scanner opens, since the scanned card must be sent
            // to the service.
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            Navigation.PushAsync(new QRScanPage());
        }
    }
}
