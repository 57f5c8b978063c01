using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Activities;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Booking;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Infrastructure;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Locations;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager;
using BELLERA.BRIRITRO.TaskFlow.UI.View;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.ViewModel
{
    /// <summary>
    /// View model of the three home lists (tasks, bookings, activities). It loads the selected
    /// day from the service and keeps the raw response, so FilterData can apply the stored filter
    /// keys again without a network call.
    /// </summary>
    public class TaskflowMainPageViewModel : BaseViewModel
    {
        #region Variables

        /// <summary>
        /// Group of the activity last opened from the list. It stays expanded when the list is
        /// loaded again; ActivityListPage collapses and clears it.
        /// </summary>
        public static string _selectedGroup;

        private ObservableCollection<TaskDetails> _tasks;
        private ObservableCollection<GroupListBooking> _bookingsList;
        private ObservableCollection<GroupListActivity> _activitiesList;
        private List<ActivityDetail> _activities;

        #endregion

        #region Constructor

        public TaskflowMainPageViewModel(HomePage view)
        {
            View = view;
            SelectedDate = DateTime.Now.Date;
            GetData = new Command(LoadData);
            FilterData = new Command(ApplyFilter);
        }

        #endregion

        #region Properties

        public HomePage View { get; set; }

        public DateTime SelectedDate { get; set; }

        /// <summary>
        /// Loads the selected day from the service, then filters it.
        /// </summary>
        public ICommand GetData { get; set; }

        /// <summary>
        /// Filters the data last loaded again, with the stored filter keys.
        /// </summary>
        public ICommand FilterData { get; set; }

        /// <summary>
        /// The unfiltered task response of the selected day.
        /// </summary>
        public TaskListResponse TaskList { get; set; }

        /// <summary>
        /// The unfiltered booking response of the selected day.
        /// </summary>
        public BookingOverviewResponse BookingList { get; set; }

        /// <summary>
        /// The filtered and sorted tasks shown by TaskListPage.
        /// </summary>
        public ObservableCollection<TaskDetails> Tasks
        {
            get { return _tasks; }
            set
            {
                _tasks = value;
                OnPropertyChanged(nameof(Tasks));
            }
        }

        /// <summary>
        /// Every booking group with all its bookings; Expanded tells which groups show them.
        /// </summary>
        public ObservableCollection<GroupListBooking> BookingsList
        {
            get { return _bookingsList; }
            set
            {
                _bookingsList = value;
                OnPropertyChanged(nameof(BookingsList));
            }
        }

        /// <summary>
        /// Every activity group with all its activities; Expanded tells which groups show them.
        /// </summary>
        public ObservableCollection<GroupListActivity> ActivitiesList
        {
            get { return _activitiesList; }
            set
            {
                _activitiesList = value;
                OnPropertyChanged(nameof(ActivitiesList));
            }
        }

        #endregion

        #region Get Data

        private void LoadData()
        {
            Common.DisplayLoader(true);
            try
            {
                var from = string.Format("{0:yyyy-MM-ddTHH:mm:ss}", SelectedDate.Date);
                var until = string.Format("{0:yyyy-MM-ddTHH:mm:ss}", SelectedDate.Date.AddDays(1).AddSeconds(-1));

                if (View == HomePage.TASKS)
                {
                    // As in CalendarPage: no employee id when UserType is 0 and MyTasks is off, no
                    // work groups for UserType 1.
                    var request = new TaskListRequest
                    {
                        EmployeeId = App.UserType == 0 && Convert.ToInt32(Properties.GetApplicationProperty("MyTasks")) == 0 ? null : App.Employee.EmployeeId,
                        From = from,
                        Until = until,
                        WorkGroups = App.UserType == 1 ? null : Common.GetSelctedWorkGroups(),
                        AssignType = (int)AssigneType.Assigned
                    };
                    TaskList = ServiceManager.GetInstance().HttpRequest<TaskListResponse>(SoapMethod.GetTaskList, request);
                    if (TaskList == null)
                        ShowServiceError();
                }
                else if (View == HomePage.BOOKINGS)
                {
                    var request = new BookingOverviewRequest
                    {
                        StartTime = from,
                        EndTime = until,
                        IncludeOptionalReservation = (Convert.ToInt32(Properties.GetApplicationProperty("OptionalBooking")) == 0)
                    };
                    BookingList = ServiceManager.GetInstance().HttpRequest<BookingOverviewResponse>(SoapMethod.GetBookingList, request);
                    if (BookingList == null)
                        ShowServiceError();
                }
                else if (View == HomePage.ACTIVITIES)
                {
                    var request = new FindActivityRequest
                    {
                        From = from,
                        Until = until,
                        EmployeeId = App.Employee?.EmployeeId
                    };
                    var response = ServiceManager.GetInstance().HttpRequest<FindActivityResponse>(SoapMethod.FindActivity, request);
                    if (response == null)
                        ShowServiceError();
                    _activities = response?.Activities;
                    // Each activity keeps only its day on the selected date, so Days[0] is the day
                    // the detail page and the participant list work on.
                    _activities?.ForEach(activity =>
                    {
                        activity.CurrentSelectedDate = SelectedDate.Date;
                        activity.Days = activity.FilterDay();
                    });
                }

                // A failed load leaves the lists empty rather than showing another day's data. A
                // new load starts with only the first group expanded.
                ApplyFilter(false);
            }
            catch (Exception ex)
            {
                Logger.Log("Error in TaskflowMainPageViewModel GetData : ", ex);
            }
            finally
            {
                Common.DisplayLoader(false);
            }
        }

        private static void ShowServiceError()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Common.ShowToast(Common.IsNetworkAvailable() ? AppResource.ServiceIsNotAvailable : AppResource.NoInternet, 2);
            });
        }

        #endregion

        #region Filter Data

        private void ApplyFilter()
        {
            ApplyFilter(true);
        }

        /// <summary>
        /// Builds the shown lists from the loaded data. keepExpanded carries the expanded state of
        /// each group over by its title; otherwise only the first group is expanded.
        /// </summary>
        private void ApplyFilter(bool keepExpanded)
        {
            try
            {
                if (View == HomePage.TASKS)
                {
                    var tasks = new ObservableCollection<TaskDetails>(TaskList == null ? new List<TaskDetails>() : FilterTaskList(TaskList.EmployeeTasks, false));
                    // The list is bound, so it is replaced on the main thread.
                    Device.BeginInvokeOnMainThread(() => Tasks = tasks);
                }
                else if (View == HomePage.BOOKINGS)
                {
                    BookingsList = GroupBookings(BookingList == null ? new List<BookingOverview>() : FilterBookingData(BookingList), keepExpanded);
                    UpdateBookingList();
                }
                else if (View == HomePage.ACTIVITIES)
                {
                    ActivitiesList = GroupActivities(_activities == null ? new List<ActivityDetail>() : FilterActivityData(_activities), keepExpanded);
                    UpdateActivitiesList();
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Error in TaskflowMainPageViewModel FilterData : ", ex);
            }
        }

        /// <summary>
        /// Applies the status, link-type and work-group settings of the assigned or the unassigned
        /// list, then sorts by time. A link setting is applied only when its key exists and is 0.
        /// </summary>
        public static List<TaskDetails> FilterTaskList(IList<TaskDetails> employeeTasks, bool isFromUnAssignedList)
        {
            var suffix = isFromUnAssignedList ? "UnAssigned" : string.Empty;
            var listData = employeeTasks.ToList();
            var fts = (TaskStatusFilter)Convert.ToInt32(Properties.GetApplicationProperty("TaskStatusFilter" + suffix, false));
            var taskSortTime = Convert.ToInt32(Properties.GetApplicationProperty("TaskTimeSort" + suffix, false));

            if (fts != TaskStatusFilter.All)
            {
                // Completed means Status 3; any other filter keeps the tasks not completed.
                listData = fts == TaskStatusFilter.Completed
                    ? listData.Where(t => t.Status == 3).ToList()
                    : listData.Where(t => t.Status != 3).ToList();
            }

            if (Properties.KeyExistInApplicationProperty("TaskLinkBooking" + suffix, false) && Convert.ToInt32(Properties.GetApplicationProperty("TaskLinkBooking" + suffix, false)) == 0)
            {
                listData = listData.Where(ftl => ftl.Type != 0).ToList();
            }

            if (Properties.KeyExistInApplicationProperty("TaskLinkOther" + suffix, false) && Convert.ToInt32(Properties.GetApplicationProperty("TaskLinkOther" + suffix, false)) == 0)
            {
                // Type 0 is a booking and type 7 a rental; every other type counts as "other".
                var otherTaskType = new List<int> { 1, 2, 3, 4, 5, 6, 8, 9, 10 };
                listData = listData.Where(ftl => !otherTaskType.Contains(ftl.Type)).ToList();
            }

            if (Properties.KeyExistInApplicationProperty("TaskLinkRental" + suffix, false) && Convert.ToInt32(Properties.GetApplicationProperty("TaskLinkRental" + suffix, false)) == 0)
            {
                listData = listData.Where(ftl => ftl.Type != 7).ToList();
            }

            // The work-group filter applies to planners only.
            if (App.UserType == 0)
            {
                listData = listData
                    .Where(task => task.WorkType?.WorkGroup != null && Common.IsWorkGroupSelected(task.WorkType.WorkGroup.Id, isFromUnAssignedList))
                    .ToList();
            }

            listData.Sort((task1, task2) => task1.Status.CompareTo(task2.Status));
            return taskSortTime == (int)TaskTimeSort.Ascending
                ? listData.OrderBy(p => p.From).ThenBy(n => n.Until).ToList()
                : listData.OrderByDescending(p => p.From).ThenByDescending(n => n.Until).ToList();
        }

        /// <summary>
        /// As CalendarPage: each reservation keeps only the signed-in employee's tasks, and a
        /// reservation is kept when its place is shown and it has tasks or the link filter is All.
        /// </summary>
        private static List<BookingOverview> FilterBookingData(BookingOverviewResponse response)
        {
            var filterBookingLink = (BookingLinkFilter)Convert.ToInt32(Properties.GetApplicationProperty("BookingLinkFilter"));
            var filterPlaceList = JsonConvert.DeserializeObject<List<Place>>(Convert.ToString(Properties.GetApplicationProperty("Places")));

            response.Reservations.ForEach(b => b.EmployeeTasks = b.EmployeeTasks.Where(t => t.EmployeeId == App.Employee.EmployeeId).ToList());
            var bookings = response.Reservations.Where(b => (b.EmployeeTasks.Count > 0 || filterBookingLink == BookingLinkFilter.All) && filterPlaceList.Where(r => r.IsShow).Any(r => r.Id == b.PlaceId)).ToList();

            foreach (var booking in bookings)
            {
                booking.PlaceName = filterPlaceList.First(p => p.Id == booking.PlaceId).Description;
            }
            return bookings;
        }

        /// <summary>
        /// Groups the bookings by infrastructure, titled "Name - Description" as the search page
        /// does, ordered by the infrastructure and time sort settings.
        /// </summary>
        private ObservableCollection<GroupListBooking> GroupBookings(List<BookingOverview> bookings, bool keepExpanded)
        {
            var timeSort = (BookingTimeSort)Convert.ToInt32(Properties.GetApplicationProperty("BookingTimeSort"));
            var infrastructureSort = (BookingInfrastructureSort)Convert.ToInt32(Properties.GetApplicationProperty("BookingInfrastructureSort"));
            var infrastructures = JsonConvert.DeserializeObject<List<InfrastructureDetails>>(Convert.ToString(Properties.GetApplicationProperty("Infrastructures")));

            foreach (var booking in bookings)
            {
                var infr = infrastructures.FirstOrDefault(i => i.Id == booking.InfrastructureId);
                booking.InfrastructureCode = infr?.Name;
                booking.InfrastructureDescription = infr?.Description;
            }

            var infrastructureGroups = infrastructureSort == BookingInfrastructureSort.Descedning
                ? bookings.GroupBy(b => b.InfrastructureId).OrderByDescending(g => g.First().InfrastructureCode)
                : bookings.GroupBy(b => b.InfrastructureId).OrderBy(g => g.First().InfrastructureCode);

            var groups = new ObservableCollection<GroupListBooking>();
            foreach (var infrastructureGroup in infrastructureGroups)
            {
                var first = infrastructureGroup.First();
                var newGroup = new GroupListBooking(first.InfrastructureCode + " - " + first.InfrastructureDescription);
                var previous = keepExpanded ? BookingsList?.FirstOrDefault(g => g.GroupStatus == newGroup.GroupStatus) : null;
                newGroup.Expanded = previous?.Expanded ?? groups.Count == 0;
                var orderedList = timeSort == BookingTimeSort.Newest
                    ? infrastructureGroup.OrderBy(b => b.StartDateTime).ThenBy(b => b.EndDateTime)
                    : infrastructureGroup.OrderByDescending(b => b.StartDateTime).ThenByDescending(b => b.EndDateTime);
                foreach (var booking in orderedList)
                {
                    newGroup.Add(booking);
                }
                groups.Add(newGroup);
            }
            // A filter may drop the open group; the first group then opens, as on a new load.
            if (groups.Count > 0 && !groups.Any(g => g.Expanded))
                groups[0].Expanded = true;
            return groups;
        }

        /// <summary>
        /// As CalendarPage: only activities at locations shown in the stored LOCATIONS are kept;
        /// the linked filter keeps the activities whose day has linked tasks.
        /// </summary>
        private static List<ActivityDetail> FilterActivityData(List<ActivityDetail> activities)
        {
            var locations = JsonConvert.DeserializeObject<List<LocationDetails>>(Convert.ToString(Properties.GetApplicationProperty("LOCATIONS")));
            var filterActivityLink = (ActivityLinkFilter)Convert.ToInt32(Properties.GetApplicationProperty("ActivityLinkFilter"));

            var data = activities.Where(b => b.Location != null && locations.Where(r => r.IsShow).Any(r => r.Id.Equals(b.Location.LocationId))).ToList();
            if (filterActivityLink == ActivityLinkFilter.Linked)
            {
                data = data.Where(a => a.HasTask).ToList();
            }
            return data;
        }

        /// <summary>
        /// Groups the activities by location name, ordered by the location and time sort settings.
        /// </summary>
        private ObservableCollection<GroupListActivity> GroupActivities(List<ActivityDetail> activities, bool keepExpanded)
        {
            var timeSort = (ActivityTimeSort)Convert.ToInt32(Properties.GetApplicationProperty("ActivityTimeSort"));
            var locationSort = (ActivityLocationSort)Convert.ToInt32(Properties.GetApplicationProperty("ActivityLocationSort"));

            var locationGroups = locationSort == ActivityLocationSort.Descedning
                ? activities.GroupBy(a => a.Location.LocationName).OrderByDescending(g => g.Key)
                : activities.GroupBy(a => a.Location.LocationName).OrderBy(g => g.Key);

            var groups = new ObservableCollection<GroupListActivity>();
            foreach (var locationGroup in locationGroups)
            {
                var newGroup = new GroupListActivity(locationGroup.Key);
                var previous = keepExpanded ? ActivitiesList?.FirstOrDefault(g => g.GroupStatus == newGroup.GroupStatus) : null;
                // The group of the activity last opened stays expanded as well.
                newGroup.Expanded = previous?.Expanded ?? (groups.Count == 0 || newGroup.GroupStatus == _selectedGroup);
                var orderedList = timeSort == ActivityTimeSort.Newest
                    ? locationGroup.OrderBy(a => a.Days.FirstOrDefault()?.Period.From)
                    : locationGroup.OrderByDescending(a => a.Days.FirstOrDefault()?.Period.From);
                foreach (var activity in orderedList)
                {
                    newGroup.Add(activity);
                }
                groups.Add(newGroup);
            }
            return groups;
        }

        #endregion

        #region Update Lists

        /// <summary>
        /// Sends the booking groups to show: an expanded group with its bookings, a collapsed one
        /// with its header only.
        /// </summary>
        public void UpdateBookingList()
        {
            var shownGroups = new ObservableCollection<GroupListBooking>();
            foreach (var group in BookingsList)
            {
                var shownGroup = new GroupListBooking(group.GroupStatus) { Expanded = group.Expanded };
                if (group.Expanded)
                {
                    foreach (var booking in group)
                        shownGroup.Add(booking);
                }
                shownGroups.Add(shownGroup);
            }
            MessagingCenter.Send<TaskflowMainPageViewModel, object>(this, "UpdateList", shownGroups);
        }

        /// <summary>
        /// Sends the activity groups to show: an expanded group with its activities, a collapsed
        /// one with its header only.
        /// </summary>
        public void UpdateActivitiesList()
        {
            var shownGroups = new ObservableCollection<GroupListActivity>();
            foreach (var group in ActivitiesList)
            {
                var shownGroup = new GroupListActivity(group.GroupStatus) { Expanded = group.Expanded };
                if (group.Expanded)
                {
                    foreach (var activity in group)
                        shownGroup.Add(activity);
                }
                shownGroups.Add(shownGroup);
            }
            MessagingCenter.Send<TaskflowMainPageViewModel, object>(this, "UpdateActList", shownGroups);
        }

        #endregion

        #region Groups

        /// <summary>
        /// Bookings of one infrastructure, with the header text and expanded state.
        /// </summary>
        public class GroupListBooking : ObservableCollection<BookingOverview>
        {
            public string GroupStatus { get; set; }

            public bool Expanded { get; set; }

            public GroupListBooking(string title)
            {
                GroupStatus = title;
            }
        }

        /// <summary>
        /// Activities of one location, with the header text and expanded state.
        /// </summary>
        public class GroupListActivity : ObservableCollection<ActivityDetail>
        {
            public string GroupStatus { get; set; }

            public bool Expanded { get; set; }

            public GroupListActivity(string title)
            {
                GroupStatus = title;
            }
        }

        #endregion
    }
}
