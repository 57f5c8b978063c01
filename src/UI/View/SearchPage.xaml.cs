/*
 * Search screen over a list the caller has already loaded: assigned tasks, unassigned tasks
 * grouped by work group, bookings grouped by place, or activities grouped by location. The
 * constructor picks the mode from the view and the unassigned flag, shows the list it was given,
 * and flattens grouped input into a flat list. On every keystroke that flat list is filtered by a
 * case-insensitive substring match, and for grouped modes it is regrouped and re-sorted.
 * Application properties supply the filter and sort settings. Taps open detail pages. While the
 * page is visible it listens for status-change and reassignment messages and flags the root page
 * to refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Activities;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Booking;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Infrastructure;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class SearchPage : ContentPage
    {
        /// <summary>
        /// Mode chosen by the caller; it selects the list shown in the constructor and the branch
        /// run by the search handler.
        /// </summary>
        private readonly HomePage _view;
        /// <summary>
        /// Raw list argument kept as given. Its runtime type depends on the mode, and
        /// ApplyFilterToList later casts it back to TaskListResponse.
        /// </summary>
        private readonly object _tempList;
        private readonly ObservableCollection<TaskflowMainPageViewModel.GroupListActivity>? _groupActivityList;
        /// <summary>
        /// Grouped bookings as received; _bookingList below is their flattened form, which is the
        /// list each search reads.
        /// </summary>
        private readonly ObservableCollection<TaskflowMainPageViewModel.GroupListBooking>? _bookingList1;
        private readonly ObservableCollection<UnassignedTaskListViewModel.GroupListTask>? _groupTasksList;
        /// <summary>
        /// Flat task list searched in both task modes: pre-filtered by FilterTaskList in tasks
        /// mode, or flattened from the groups in unassigned mode.
        /// </summary>
        private readonly ObservableCollection<TaskDetails>? _taskList;
        private readonly List<BookingOverview>? _bookingList;
        private readonly List<ActivityDetail>? _activityList;
        private readonly bool _isFromUnAsssignedList;
        private IAnalyticsService? _analytics;
        /// <summary>
        /// Loaded on the first booking search by LoadInfrastructreDetails and reused afterwards.
        /// </summary>
        private List<InfrastructureDetails> _infrastructreList;
        public SearchPage(HomePage view, object listItems, bool isFromUnAsssignedList= false)
        {
            InitializeComponent();
            _analytics = DependencyService.Get<IAnalyticsService>();
            searchItems.HeightRequest = 40;
            _tempList = listItems;
            _isFromUnAsssignedList = isFromUnAsssignedList;
            _view = view;
            Title = AppResource.Search;
            // GetType() == typeof needs the exact TaskListResponse type. Any other argument falls
            // through to the later branches, and a set flag always skips this one.
            if (view == HomePage.TASKS && listItems != null && listItems.GetType() == typeof(TaskListResponse) && !isFromUnAsssignedList)
            {
                // The stored status, link-type and work-group settings are applied once here, so
                // typing can only narrow this pre-filtered list.
                _taskList = new ObservableCollection<TaskDetails>(FilterTaskList());
                listBooking.IsVisible = false;
                listActivity.IsVisible = false;
                searchItems.Placeholder = AppResource.SearchTask;
                NoDataLay.IsVisible = _taskList.Count <= 0;
                listTasks.IsVisible = true;
                listUnAssignedTasks.IsVisible = false;
                listTasks.ItemsSource = _taskList;
                listTasks.IsVisible = _taskList.Count > 0;
            }
            else if (isFromUnAsssignedList)
            {
                // The flag selects this branch whatever the view is. A null list returns here,
                // before the back-button title at the end is set.
                if (_tempList == null)
                { return; }
                _groupTasksList = (ObservableCollection<UnassignedTaskListViewModel.GroupListTask>)_tempList;
                listBooking.IsVisible = false;
                searchItems.Placeholder = AppResource.SearchTask;
                NoDataLay.IsVisible = _groupTasksList.Count <= 0;
                listTasks.IsVisible = false;
                listActivity.IsVisible = false;
                listBooking.IsVisible = false;
                listUnAssignedTasks.IsVisible = true;
                listUnAssignedTasks.ItemsSource = _groupTasksList;
                listUnAssignedTasks.IsVisible = _groupTasksList.Count > 0;
                // The received groups are displayed as they are; this flat copy is what every
                // search re-filters and regroups by work group.
                _taskList = new ObservableCollection<TaskDetails>();
                foreach (var task in _groupTasksList.SelectMany(group => group))
                {
                    _taskList.Add(task);
                }
            }
            else if ((view == HomePage.BOOKINGS) && listItems != null && listItems.GetType() == typeof(ObservableCollection<TaskflowMainPageViewModel.GroupListBooking>))
            {
                if (_tempList == null)
                { return; }
                searchItems.Placeholder = AppResource.SearchBooking;
                _bookingList1 = (ObservableCollection<TaskflowMainPageViewModel.GroupListBooking>)_tempList;
                listBooking.ItemsSource = _bookingList1;
                NoDataLay.IsVisible = _bookingList1.Count <= 0;
                listTasks.IsVisible = false;
                listActivity.IsVisible = false;
                listUnAssignedTasks.IsVisible = false;
                NoDataLay.IsVisible = _bookingList1.Count <= 0;
                listBooking.IsVisible = _bookingList1.Count > 0;
                _bookingList = new List<BookingOverview>();
                // Flattened so searches can regroup. Infrastructure code and description on these
                // bookings are filled in on the first search.
                foreach (var task in _bookingList1.SelectMany(group => group))
                {
                    _bookingList.Add(task);
                }
            }
            else if ((view == HomePage.ACTIVITIES) && listItems != null && listItems.GetType() == typeof(ObservableCollection<TaskflowMainPageViewModel.GroupListActivity>))
            {
                if (_tempList == null)
                    return;
                searchItems.Placeholder = AppResource.SearchActivities;
                _groupActivityList = (ObservableCollection<TaskflowMainPageViewModel.GroupListActivity>)_tempList;
                listActivity.ItemsSource = _groupActivityList;
                NoDataLay.IsVisible = _groupActivityList.Count <= 0;
                listTasks.IsVisible = false;
                listBooking.IsVisible = false;
                listUnAssignedTasks.IsVisible = false;
                listActivity.IsVisible = _groupActivityList.Count > 0;
                _activityList = new List<ActivityDetail>();
                // Flattened for GetSearchedActivityList, which rebuilds location groups from it.
                foreach (var task in _groupActivityList.SelectMany(group => group))
                {
                    _activityList.Add(task);
                }
            }
            // Pages pushed from here show a back button with no text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
        public HomePage View { get; set; }

        /// <summary>
        /// Root page of the stack (index 0) is flagged to refresh only its list when it reappears,
        /// then this page is popped.
        /// </summary>
        public async void AssignedEmployee()
        {
            if (Navigation.NavigationStack[0].GetType() == typeof(UnassignedTaskListPage))
            {
                (Navigation.NavigationStack[0] as UnassignedTaskListPage).IsReloadData = true;
                (Navigation.NavigationStack[0] as UnassignedTaskListPage).IsOnlyRefreshList = true;//reload the page
            }
            await Navigation.PopAsync();
        }

        protected override void OnAppearing()
        {
            searchItems.Focus();
            // Subscribed here and removed in OnDisappearing, so the handlers run only while this
            // page is visible and repeated appearances keep one subscription each.
            MessagingCenter.Subscribe<UnAssignedTaskListItem, bool>(this, "ChangeAssignee", ChangeAssignee);
            MessagingCenter.Subscribe<TaskFastCell, string>(this, "ApplyFilter", ApplyFilterToList);
            if (App.EventLogManager.IsStartTracingEvents) App.EventLogManager.AddLog(TracingEvent.SCREEN_OPEN, "SearchPage");
            base.OnAppearing();
            _analytics.Track(EnumAnalytics.SearchPage);
            // Any view other than TASKS is recorded under the booking search label.
            _analytics.Track(EnumAnalytics.SearchPage, _view == HomePage.TASKS ? "Task Search Page" : "Booking Search Page");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<UnAssignedTaskListItem, bool>(this, "ChangeAssignee");
            MessagingCenter.Unsubscribe<TaskFastCell, string>(this, "ApplyFilter");
            if (App.EventLogManager.IsStartTracingEvents) App.EventLogManager.AddLog(TracingEvent.SCREEN_CLOSE, "SearchPage");
        }

      
        /// <summary>
        /// Each keystroke rebuilds the results from the full flat list, not from the previous
        /// results, so deleting characters widens them again. The keyword is trimmed and lowercased
        /// before matching, e.g. "  Pump " becomes "pump" and matches a work type "Water Pump". On
        /// empty text Contains("") is true, so every item with any non-empty searched field is
        /// shown.
        /// </summary>
        private void SearchTask_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var keyword = searchItems.Text;
            if (_view == Core.HomePage.TASKS && !_isFromUnAsssignedList)
            {
                // This is a deferred query. Any() and the list view each enumerate it again, so
                // the filter runs several times per keystroke. A task without a work group is
                // matched on its other fields.
                var tasks = (from p in _taskList
                             where (!string.IsNullOrEmpty(p.WorkTypeName) && p.WorkTypeName.ToLower().Contains(keyword.ToLower().Trim())) ||
                                (!string.IsNullOrEmpty(p.Origin) && p.Origin.ToLower().Contains(keyword.ToLower().Trim())) ||
                                (!string.IsNullOrEmpty(p.FullName) && p.FullName.ToLower().Contains(keyword.ToLower().Trim())) ||
                                (!string.IsNullOrEmpty(p.WorkType?.WorkGroup?.Name) && p.WorkType.WorkGroup.Name.ToLower().Contains(keyword.ToLower().Trim())) ||
                                (p.From != DateTime.MinValue && string.Format("{0:yyyy-MM-ddTHH:mm:ss}", p.From).ToLower().Contains(keyword.ToLower().Trim())) ||
                                (p.Until != DateTime.MinValue && string.Format("{0:yyyy-MM-ddTHH:mm:ss}", p.Until).ToLower().Contains(keyword.ToLower().Trim())) ||
                                (!string.IsNullOrEmpty(p.Comment) && p.Comment.ToLower().Contains(keyword.ToLower().Trim()))
                             select p);
                listTasks.ItemsSource = tasks;
                NoDataLay.IsVisible = !tasks.Any();
                listTasks.IsVisible = tasks.Any();
                listUnAssignedTasks.IsVisible = false;
                // The flag is false inside this branch, so the task-search label is the one
                // recorded.
                _analytics.Track(EnumAnalytics.SearchPage, _isFromUnAsssignedList ? "UnAssignedTask searched":"Task searched", "Searched");
            }
            else if (_isFromUnAsssignedList)
            {
                // Reached whenever the flag is set, because the first branch requires it to be
                // false.
                var groupTasks = GetSearchedUnAssignedTaskList(keyword);
                // Null only when no flat list was built in the constructor, and then the current
                // results stay on screen.
                if (groupTasks == null)
                    return;
                listUnAssignedTasks.ItemsSource = groupTasks;
                NoDataLay.IsVisible = !groupTasks.Any();
                listUnAssignedTasks.IsVisible = groupTasks.Any();
                listTasks.IsVisible = false;
                _analytics.Track(EnumAnalytics.SearchPage,  "Unassigned task searched", "Searched");
            }
            else if(_view == HomePage.BOOKINGS)
            {
                var groupTasks = GetSearchedBookingList(keyword);
                if (groupTasks == null)
                { return; }
                listBooking.ItemsSource = groupTasks;
                NoDataLay.IsVisible = !groupTasks.Any();
                listBooking.IsVisible = groupTasks.Any();
                _analytics.Track(EnumAnalytics.SearchPage, "Booking searched", "Searched");
            }
            else if (_view == HomePage.ACTIVITIES)
            {
                var groupActivities = GetSearchedActivityList(keyword);
                if (groupActivities == null)
                { return; }
                listActivity.ItemsSource = groupActivities;
                NoDataLay.IsVisible = !groupActivities.Any();
                listActivity.IsVisible = groupActivities.Any();
                // Activity searches are recorded under the same label as booking searches.
                _analytics.Track(EnumAnalytics.SearchPage, "Booking searched", "Searched");
            }
        }
        /// <summary>
        /// Filters the flat task list by keyword, then keeps only tasks that have a work group and
        /// no EmployeeId. It returns one group per work group, in the order each group is first met
        /// in status order; tasks inside a group are sorted by time.
        /// </summary>
        private ObservableCollection<UnassignedTaskListViewModel.GroupListTask> GetSearchedUnAssignedTaskList(string keyword)
        {
            if (_taskList == null)
            { return null; }
            var tasks = from p in _taskList.Where(p =>
                (!string.IsNullOrEmpty(p.WorkTypeName) && p.WorkTypeName.ToLower().Contains(keyword.ToLower().Trim())) ||
                (!string.IsNullOrEmpty(p.Origin) && p.Origin.ToLower().Contains(keyword.ToLower().Trim())) ||
                (!string.IsNullOrEmpty(p.FullName) && p.FullName.ToLower().Contains(keyword.ToLower().Trim())) ||
                (!string.IsNullOrEmpty(p.WorkType.WorkGroup.Name) && p.WorkType.WorkGroup.Name.ToLower().Contains(keyword.ToLower().Trim())) ||
                (p.From != DateTime.MinValue && string.Format("{0:yyyy-MM-ddTHH:mm:ss}", p.From).ToLower().Contains(keyword.ToLower().Trim())) ||
                (p.Until != DateTime.MinValue && string.Format("{0:yyyy-MM-ddTHH:mm:ss}", p.Until).ToLower().Contains(keyword.ToLower().Trim())) ||
                (!string.IsNullOrEmpty(p.Comment) && p.Comment.ToLower().Contains(keyword.ToLower().Trim())))
                        select p;
            // Its only caller runs with the flag set, so the TaskTimeSortUnAssigned setting is the
            // one used.
            var taskSortTime = _isFromUnAsssignedList ? Convert.ToInt32(Core.Properties.GetApplicationProperty("TaskTimeSortUnAssigned", false)) : Convert.ToInt32(Core.Properties.GetApplicationProperty("TaskTimeSort", false));
            var groups = new ObservableCollection<UnassignedTaskListViewModel.GroupListTask>();
            var groupNames = new List<string>();
            // The status order decides group order, e.g. a status-1 task in group B ahead of a
            // status-3 task in group A puts group B first.
            var orderedTasks = tasks.Where(task => task.WorkType.WorkGroup != null
           && string.IsNullOrEmpty(task.EmployeeId)).OrderBy(task => task.Status).ToList();
            orderedTasks.Sort((task1, task2) => task1.Status.CompareTo(task2.Status));

            // A group name is taken only on its first occurrence, and later tasks with the same
            // name are skipped as group seeds.
            foreach (var workGroup in orderedTasks.Where(workGroup => !groupNames.Contains(workGroup.WorkType.WorkGroup.Name)))
            {
                groupNames.Add(workGroup.WorkType.WorkGroup.Name);
                var newGroup = new UnassignedTaskListViewModel.GroupListTask(workGroup.WorkType.WorkGroup.Name);
                // Groups are keyed by name but filled by Id, so two work groups that share a name
                // produce one group holding only the first one's tasks.
                var child = orderedTasks.Where(task => task.WorkType.WorkGroup.Id.Equals(workGroup.WorkType.WorkGroup.Id)).ToList();
                // This time sort replaces the status order inside the group; status only affects
                // the order of the groups.
                if (taskSortTime == (int)TaskTimeSort.Ascending)
                {
                    child = child.OrderBy(t => t.From).ThenBy(n => n.Until).ToList();
                }
                else
                {
                    child = child.OrderByDescending(p => p.From).ThenByDescending(n => n.Until).ToList();
                }

                foreach (var item in child)
                {
                    newGroup.Add(item);
                }

                groups.Add(newGroup);
            }
            return groups;
        }

        /// <summary>
        /// Runs once: the first call deserializes the infrastructure list and writes each booking's
        /// code and description from it; later calls do nothing because the list is already set.
        /// </summary>
        private void LoadInfrastructreDetails()
        {
            if (_infrastructreList == null)
            {
                _infrastructreList = JsonConvert.DeserializeObject<List<InfrastructureDetails>>(Convert.ToString(Core.Properties.GetApplicationProperty("Infrastructures", false)));
                if (_bookingList != null)
                {
                    foreach (var booking in _bookingList)
                    {
                        var infr = GetInfrastructure(booking.InfrastructureId);
                        booking.InfrastructureCode = infr.Name;
                        booking.InfrastructureDescription = infr.Description;
                    }
                }
            }
        }

        private InfrastructureDetails GetInfrastructure(string infrastructureId)
        {
            // Returns null when no infrastructure has a matching Id.
            return _infrastructreList.FirstOrDefault(i => i.Id.Equals(infrastructureId));
        }

        private ObservableCollection<TaskflowMainPageViewModel.GroupListBooking>? GetSearchedBookingList(string keyword)
        {
            if (_bookingList == null)
            { return null; }
            // Must run before the filter below, which reads the InfrastructureCode and
            // InfrastructureDescription this fills.
            LoadInfrastructreDetails();
            var taskSortTime = (BookingTimeSort)Convert.ToInt32(Core.Properties.GetApplicationProperty("BookingTimeSort", false));
            // Deferred query, so the filter runs again for the outer loop and again for each inner
            // Where that builds a group.
            var tasks = from p in _bookingList.Where(p =>
                (!string.IsNullOrEmpty(p.InfrastructureCode) && p.InfrastructureCode.ToLower().Contains(keyword.ToLower().Trim())) ||
                (!string.IsNullOrEmpty(p.InfrastructureDescription) && p.InfrastructureDescription.ToLower().Contains(keyword.ToLower().Trim())) ||
                (!string.IsNullOrEmpty(p.ActivityDescription) && p.ActivityDescription.ToLower().Contains(keyword.ToLower().Trim())) ||
                (!string.IsNullOrEmpty(p.ActivityName) && p.ActivityName.ToLower().Contains(keyword.ToLower().Trim())) ||
                (!string.IsNullOrEmpty(p.CustomerName.CustomerFullName) && p.CustomerName.CustomerFullName.ToLower().Contains(keyword.ToLower().Trim())) ||
                (!string.IsNullOrEmpty(p.PlaceName) && p.PlaceName.ToLower().Contains(keyword.ToLower().Trim())))
                        select p;
            var groups = new ObservableCollection<TaskflowMainPageViewModel.GroupListBooking>();
            var placeNames = new List<Place?>();
            // The places list is deserialized from the stored JSON on every search.
            var filterPlaceList = JsonConvert.DeserializeObject<List<Place>>(Convert.ToString(Core.Properties.GetApplicationProperty("Places", false)));
            foreach (var bookingOverview in tasks)
            {
                var place = filterPlaceList.FirstOrDefault(p => p.InfraId == bookingOverview.InfrastructureId);
                // The group key is the Place found by InfraId. Places come from the one
                // deserialized list, so the same infrastructure yields the same instance. Bookings
                // whose infrastructure has no place all share the null key, so only the first of
                // them starts a group.
                if (!placeNames.Contains(place))
                {
                    placeNames.Add(place);
                    var infr = GetInfrastructure(bookingOverview.InfrastructureId);
                    // Group title is the infrastructure name and description joined by " - ".
                    var newGroup = new TaskflowMainPageViewModel.GroupListBooking(infr.Name + " - " + infr.Description);
                    // All matched bookings of this infrastructure, ordered by start and then end
                    // in the direction set by BookingTimeSort.
                    var orderedList = taskSortTime == BookingTimeSort.Ascending ? tasks.Where(b => b.InfrastructureId == bookingOverview.InfrastructureId).OrderBy(b => b.StartDateTime).ThenBy(b => b.EndDateTime)
                        : tasks.Where(b => b.InfrastructureId == bookingOverview.InfrastructureId).OrderByDescending(b => b.StartDateTime).ThenByDescending(b => b.EndDateTime);

                    foreach (var bookings in orderedList)
                    {
                        // PlaceName is overwritten with the place description, and later
                        // keystrokes search against this new value.
                        bookings.PlaceName = filterPlaceList.Where(p => p.Id == bookings.PlaceId).SingleOrDefault().Description;
                        newGroup.Add(bookings);
                    }
                    groups.Add(newGroup);
                }

            }
            return groups;
        }

        /// <summary>
        /// Matches location name or activity name, then groups by location: a group is titled with
        /// the first occurrence of each location name and filled with matched activities that have
        /// the same LocationId.
        /// </summary>
        private ObservableCollection<TaskflowMainPageViewModel.GroupListActivity>? GetSearchedActivityList(string keyword)
        {
            if (_activityList == null)
            { return null; }
            var activity = from p in _activityList.Where(p => (p.Location!=null && p.Location.LocationName.ToLower().Contains(keyword.ToLower().Trim())) ||
                (!string.IsNullOrEmpty(p.Name) && p.Name.ToLower().Contains(keyword.ToLower().Trim())))
                        select p;
            var groups = new ObservableCollection<TaskflowMainPageViewModel.GroupListActivity>();
            var placeNames = new List<string?>();
            foreach (var act in activity)
            {
                var placeName = act.Location.LocationName;
                if (!placeNames.Contains(placeName))
                {
                    placeNames.Add(placeName);
                    var loc = act.Location;

                    var newGroup = new TaskflowMainPageViewModel.GroupListActivity(loc.LocationName);
                    foreach (var actActivity in activity)
                    {
                        if(actActivity.Location.LocationId.Equals(loc.LocationId))
                        newGroup.Add(actActivity);
                    }
                    groups.Add(newGroup);
                }

            }
            return groups;
        }

        /// <summary>
        /// Opens the detail page for the tapped row, choosing the page by mode; unassigned tasks
        /// use the task page.
        /// </summary>
        private void ListItem_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (!Core.Common.IsNetworkAvailable())
            {
                // Offline taps are refused, and the selection is cleared first so the row does not
                // stay highlighted.
                var listView = sender as ListView;
                listView.SelectedItem = null;
                Core.Common.ShowToast(AppResource.NoInternet);
                return;
            }
            if (e.Item == null) return;
            if (_view == Core.HomePage.TASKS || _isFromUnAsssignedList)
            {
                Navigation.PushAsync(new TaskDetailPage(((TaskDetails) e.Item).Id));
            }
            else if (_view == Core.HomePage.BOOKINGS)
            {
                Navigation.PushAsync(new BookingDetailPage(((BookingOverview)e.Item).ReservationId));
            }
            else if (_view == Core.HomePage.ACTIVITIES)
            {
                Navigation.PushAsync(new ActivityDetailPage((ActivityDetail)e.Item));
            }
            // The push is not awaited, so the selection is cleared at once and the same row can be
            // tapped again.
            var lv = sender as ListView;
            lv.SelectedItem = null;
        }

        private void ApplyFilterToList(TaskFastCell obj, string newStatus)
        {
            // Payload is "taskId|status", e.g. "abc|3" gives task "abc" with status 3, which shows
            // the done toast; any other status shows the undone toast.
            string taskId = newStatus.Split('|')[0];
            int taskStatus = Convert.ToInt32(newStatus.Split('|')[1]);
            // Updates the task object inside the response held in _tempList, which is why that raw
            // argument is kept.
            var task = ((TaskListResponse)_tempList).EmployeeTasks.SingleOrDefault(t => t.Id == taskId);
            task.Status = taskStatus;
            // Loader and toast are UI work, so they are posted to the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                Core.Common.DisplayLoader(false);
                if (taskStatus == 3)
                    Core.Common.ShowToast(AppResource.TaskMarkAsDoneSuccessfully);
                else
                    Core.Common.ShowToast(AppResource.TaskMarkAsUnDone);
            });
            // The root page is cast by mode and told to refresh only its list when shown again.
            if (_view == Core.HomePage.TASKS || _isFromUnAsssignedList)
                ((TaskListPage)Navigation.NavigationStack[0]).IsOnlyRefreshList = true;
            else
                ((BookingListPage)Navigation.NavigationStack[0]).IsOnlyRefreshList = true;
        }

        private ObservableCollection<TaskflowMainPageViewModel.GroupListBooking> FilterBookingData()
        {
            // BookingLinkFilter decides whether reservations without tasks for this employee are
            // kept.
            var filterBookingLink = (BookingLinkFilter)Convert.ToInt32(Core.Properties.GetApplicationProperty("BookingLinkFilter", false));
            var listData = new ObservableCollection<TaskflowMainPageViewModel.GroupListBooking>();
            var data = (BookingOverviewResponse)_tempList;
            var filterPlaceList = JsonConvert.DeserializeObject<List<Place>>(Convert.ToString(Core.Properties.GetApplicationProperty("Places", false)));

            // Each reservation's tasks are cut down to those of the signed-in employee, changing
            // the response object in place.
            data.Reservations.ForEach(b => b.EmployeeTasks = b.EmployeeTasks.Where(t => t.EmployeeId == App.Employee.EmployeeId).ToList());
            // A reservation is kept if it still has a task, or if the filter is All; it must also
            // have a PlaceId among places marked IsShow. E.g. with a filter other than All, a
            // reservation whose tasks all belong to others is dropped.
            data.Reservations = data.Reservations.Where(b => b.EmployeeTasks.Count > 0 || filterBookingLink == BookingLinkFilter.All)
                .Where(b => filterPlaceList.Where(r => r.IsShow).Any(r => r.Id == b.PlaceId)).ToList();

            return listData;
        }

        /// <summary>
        /// Applies the stored status, link-type and work-group settings to the response's tasks,
        /// then orders them by time.
        /// </summary>
        private List<TaskDetails> FilterTaskList()
        {
            var data = (TaskListResponse)_tempList;
            var listData = (List<TaskDetails>)data.EmployeeTasks;
            // Each setting has a separate key for the unassigned list, chosen by the flag.
            var fts = (TaskStatusFilter)(_isFromUnAsssignedList ? Convert.ToInt32(Core.Properties.GetApplicationProperty("TaskStatusFilterUnAssigned", false)) : Convert.ToInt32(Core.Properties.GetApplicationProperty("TaskStatusFilter", false)));
            var taskSortTime = _isFromUnAsssignedList ? Convert.ToInt32(Core.Properties.GetApplicationProperty("TaskTimeSortUnAssigned", false)) : Convert.ToInt32(Core.Properties.GetApplicationProperty("TaskTimeSort", false));

            if (fts != TaskStatusFilter.All)
            {
                // Completed keeps only Status 3; any other non-All value keeps every status except
                // 3.
                listData = fts == TaskStatusFilter.Completed
                    ? listData.Where(t => t.Status == 3).ToList()
                    : listData.Where(t => t.Status != 3).ToList();
            }
            if (_isFromUnAsssignedList)
            {
                // A type is removed only when its key exists and its value is 0; a missing key
                // keeps all tasks of that type.
                if (Core.Properties.KeyExistInApplicationProperty("TaskLinkBookingUnAssigned", false) && Convert.ToInt32(Core.Properties.GetApplicationProperty("TaskLinkBookingUnAssigned", false)) == 0)
                {
                    listData = listData.Where(ftl => ftl.Type != 0).ToList();
                }

                if (Core.Properties.KeyExistInApplicationProperty("TaskLinkOtherUnAssigned", false) && Convert.ToInt32(Core.Properties.GetApplicationProperty("TaskLinkOtherUnAssigned", false)) == 0)
                {
                    // The "other" setting removes this set of Type values; Type 0 and 7 are
                    // handled by the booking and rental settings.
                    var otherTaskType = new List<int> { 1, 2, 3, 4, 5, 6, 8, 9, 10 };
                    listData = listData.Where(ftl => !otherTaskType.Contains(ftl.Type)).ToList();
                }

                if (Core.Properties.KeyExistInApplicationProperty("TaskLinkRentalUnAssigned", false) && Convert.ToInt32(Core.Properties.GetApplicationProperty("TaskLinkRentalUnAssigned", false)) == 0)
                {
                    listData = listData.Where(ftl => ftl.Type != 7).ToList();
                }

                // For UserType 0 only tasks whose work group is selected remain; in this branch
                // tasks without a work group are dropped first.
                if (App.UserType == 0)
                {
                    listData = listData
                   .Where((task => task.WorkType?.WorkGroup != null
                   && Core.Common.IsWorkGroupSelected(task.WorkType.WorkGroup.Id, true)))
                    .ToList();
                }
            }
            else
            {
                if (Core.Properties.KeyExistInApplicationProperty("TaskLinkBooking", false) && Convert.ToInt32(Core.Properties.GetApplicationProperty("TaskLinkBooking", false)) == 0)
                {
                    listData = listData.Where(ftl => ftl.Type != 0).ToList();
                }

                if (Core.Properties.KeyExistInApplicationProperty("TaskLinkOther", false) && Convert.ToInt32(Core.Properties.GetApplicationProperty("TaskLinkOther", false)) == 0)
                {
                    var otherTaskType = new List<int> { 1, 2, 3, 4, 5, 6, 8, 9, 10 };
                    listData = listData.Where(ftl => !otherTaskType.Contains(ftl.Type)).ToList();
                }

                if (Core.Properties.KeyExistInApplicationProperty("TaskLinkRental", false) && Convert.ToInt32(Core.Properties.GetApplicationProperty("TaskLinkRental", false)) == 0)
                {
                    listData = listData.Where(ftl => ftl.Type != 7).ToList();
                }

                if (App.UserType == 0)
                {
                    // Same restriction for the assigned list, with false passed as the second
                    // argument in place of true.
                    listData = listData
                   .Where((task => Core.Common.IsWorkGroupSelected(task.WorkType.WorkGroup.Id, false)))
                   .ToList();
                }
            }
            // OrderBy is stable, so this status order is the tie-breaker for tasks with equal From
            // and Until, e.g. two tasks at the same time with status 1 and 3 keep status 1 first.
            listData.Sort((task1, task2) => task1.Status.CompareTo(task2.Status));
            var filteredList = taskSortTime == (int)TaskTimeSort.Ascending ? listData.OrderBy(p => p.From).ThenBy(n => n.Until).ToList() : listData.OrderByDescending(p => p.From).ThenByDescending(n => n.Until).ToList();
            return filteredList.ToList();
        }

        /// <summary>
        /// Reassignment request from an unassigned row opens employee selection for that row's
        /// task.
        /// </summary>
        private void ChangeAssignee(UnAssignedTaskListItem arg1, bool status)
        {
            Navigation.PushAsync(new SelectEmployeePage(arg1.TaskDetails));
            _analytics.Track(EnumAnalytics.SearchPage, "UnAssignedTask Details", "Assigned Click");
        }
    }
}
