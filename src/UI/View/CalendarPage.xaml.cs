/*
 * Shows a month grid of days for whichever list page (tasks, bookings or activities) sits at the
 * root of the navigation stack. It also lets the user pick a day and hands that day back to the
 * list page. OnAppearing picks the view from the root page's binding context and starts
 * CallAPIAndSetData, which fetches the month's items on a background thread through GetDataFromAPI
 * and the Filter methods. It then builds the grid with GenerateMonthCalendar and GetDaysItem and
 * fills the task counters. Taps on the arrows, the Today label or a day cell all go through one
 * shared recognizer. Month changes refetch the data, while a day tap only restyles the existing
 * cells via RefreshCalanderView. Save_OnClicked writes SelectedDate back to the root list page and
 * pops this page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Booking;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;
using IAnalyticsService = BELLERA.BRIRITRO.TaskFlow.Core.IAnalyticsService;
using Task = BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task.TaskDetails;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    using Newtonsoft.Json;
    using System.Globalization;
    using Xamarin.Forms;
    using DataAccess.Model.Activities;
    using DataAccess.Model.Infrastructure;
    using DataAccess.Model.Locations;
    using DataAccess.ServiceManager;

    public partial class CalendarPage : ContentPage
    {
        #region Variables

        /// <summary>
        /// Which list this calendar serves. It is set in OnAppearing from the root page and decides
        /// which request GetDataFromAPI sends, which data sets the day dots use, and whether the
        /// task counters are shown.
        /// </summary>
        private Core.HomePage _view;
        /// <summary>
        /// One recognizer is attached to the previous and next arrows, the Today label and every
        /// generated day cell. TgrMonth_Tapped tells them apart by the sender's type and StyleId.
        /// </summary>
        private readonly TapGestureRecognizer _tgrMonth = new TapGestureRecognizer();
        /// <summary>
        /// Set when the root page's binding context is an UnassignedTaskListViewModel. It makes the
        /// task request ask for assign type 2 instead of 1.
        /// </summary>
        private bool _isFromUnAsssignedList;
        /// <summary>
        /// The three lists hold only the currently displayed month, already filtered. Each is
        /// replaced on every fetch, and GetDaysItem, the count methods and GetDotColor read them.
        /// </summary>
        private List<BookingOverview> _bookingList = new List<BookingOverview>();
        private List<ActivityDetail> _activityList = new List<ActivityDetail>();
        private List<Task> _taskList = new List<Task>();

        /// <summary>
        /// These hold whatever the most recent GetPendingCount, GetDueCount or GetCompletedCount
        /// call computed. GetDotColor calls the first two once per day cell, so these fields can
        /// end up holding a single cell's counts rather than those of the day shown in the labels.
        /// </summary>
        private int _pendingCount;
        private int _dueCount;
        private int _completedCount;

        private IAnalyticsService _analytics;

        #endregion



        #region Properties

        /// <summary>
        /// The day whose month is displayed and fetched, and whose counts fill the labels. Previous
        /// and Next move only this value, so SelectedDate can stay in another month.
        /// </summary>
        public DateTime DateCalendar { get; set; }
        /// <summary>
        /// The highlighted day, and the value written back to the list page in Save_OnClicked. Only
        /// the Today label and day taps change it after construction.
        /// </summary>
        public DateTime SelectedDate { get; set; }
        public bool IsTaskList { get; set; }

        #endregion


        #region Constructor

        /// <summary>
        /// Both dates start at the day passed in. Data is not loaded here; loading waits for
        /// OnAppearing, because the view type comes from the navigation stack.
        /// </summary>
        public CalendarPage(DateTime dateSelected)
        {
            InitializeComponent();

            _analytics = DependencyService.Get<Core.IAnalyticsService>();
            SelectedDate = DateCalendar = dateSelected;

            //Add Gesture recognizer on labels
            _tgrMonth.Tapped += TgrMonth_Tapped;
            // The same instance is added to all three controls, so one handler serves them all.
            labelNext.GestureRecognizers.Add(_tgrMonth);
            labelPrev.GestureRecognizers.Add(_tgrMonth);
            LblToday.GestureRecognizers.Add(_tgrMonth);

            // The day and month are formatted in the culture from Common.GetCulturalInfo, then
            // title-cased with the current culture's TextInfo and prefixed with the localized
            // "Today" text and a comma.
            LblToday.Text = AppResource.Today + ", " + CultureInfo.CurrentCulture.TextInfo.ToTitleCase(DateTime.Now.ToString("dd MMM", Common.GetCulturalInfo()));
        }

        #endregion

        #region Methods

        #region Init

        /// <summary>
        /// This is async void, so callers cannot await it. Every exception from the fetch or from
        /// drawing is caught and logged here, and the loader is always hidden in finally. Each
        /// month change and each appearance of the page runs it again.
        /// </summary>
        public async void CallAPIAndSetData()
        {

            Common.DisplayLoader(true);
            try
            {
                // The blocking HTTP calls in GetDataFromAPI run on a thread pool thread. The await
                // resumes on the calling context before the grid and labels are touched.
                var response = await System.Threading.Tasks.Task.Run(GetDataFromAPI);
                //Show no internet if required
                if (!response)
                {
                    // A false result only says the fetch did not complete. The network check picks
                    // which of the two toasts explains it.
                    if (!Common.IsNetworkAvailable())
                    {
                        Common.ShowToast(AppResource.NoInternet, 2);
                    
                    }else
                    {
                        Common.ShowToast(AppResource.ServiceIsNotAvailable, 2);
                    }
                    // Returning skips drawing, so the grid keeps its previous content. On first
                    // appearance it stays hidden, because OnAppearing hid ScrollMain.
                    return;
                }
                //Set Data on View
                GenerateMonthCalendar();
                // The counters always use DateCalendar's day. After Previous or Next, that is the
                // same day number shifted by a month, not SelectedDate.
                lblDueCount.Text = GetDueCount(DateCalendar.Date).ToString(); ;
                lblCompletedCount.Text = GetCompletedCount(DateCalendar.Date).ToString();
                lblPendingCount.Text = GetPendingCount(DateCalendar.Date).ToString();
            }
            catch (Exception ex)
            {
                Logger.Log("Error in SetTaskData : ", ex);

            }
            finally
            {
                Common.DisplayLoader(false);
            }
        }

        #endregion

        #region Add Events

        /// <summary>
        /// The root page's binding context type decides the view: a main-page view model supplies
        /// its own View, while the unassigned list forces TASKS. Any other type leaves _view as it
        /// was. The grid and stats are hidden until the new data has been drawn.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_OPEN, string.Format("CalendarPage"));

            // This reads the binding context of the first page on the stack, so a root page whose
            // BindingContext is null throws here.
            if (Navigation.NavigationStack[0].BindingContext.GetType() == typeof(TaskflowMainPageViewModel))
            {
                _view = ((TaskflowMainPageViewModel)Navigation.NavigationStack[0].BindingContext).View;
            }
            else if (Navigation.NavigationStack[0].BindingContext.GetType() == typeof(UnassignedTaskListViewModel))
            {
                _view = HomePage.TASKS;
                _isFromUnAsssignedList = true;
            }

            ScrollMain.IsVisible = false;
            gridStats.IsVisible = false;
            StackStatsHeader.IsVisible = false;
            // Not awaited: OnAppearing returns at once and the loader covers the fetch.
            CallAPIAndSetData();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_CLOSE, string.Format("CalendarPage"));
    
         }

        #endregion

        #region Get Data

        /// <summary>
        /// Runs off the UI thread. For each of the three views it builds a request for
        /// DateCalendar's whole month, sends it synchronously and stores the filtered result. It
        /// returns true even when the service answered null, after showing a toast and leaving the
        /// list cleared. It returns false only when _view matches none of the branches or an
        /// exception is thrown, and CallAPIAndSetData then shows its own toast.
        /// </summary>
        private bool GetDataFromAPI()
        {
            try
            {
                //Get Tasks
                if (_view == HomePage.TASKS)
                {

                    _taskList.Clear();
                    // No employee id is sent when UserType is 0 and the "MyTasks" setting is 0.
                    // Otherwise the logged-in employee's id is used.
                    var employeeId = App.UserType == 0 && Convert.ToInt32(Properties.GetApplicationProperty("MyTasks")) == 0 ? null : App.Employee.EmployeeId;
                    // Work groups are left out when UserType is 1. Otherwise the groups selected
                    // elsewhere in the app are sent.
                    var selctedWorkGroups = App.UserType == 1 ? null : Common.GetSelctedWorkGroups();
                    // From is midnight on day 1 and Until is one second before the next month
                    // starts. For a 30-day month that gives day 1 at 00:00:00 through day 30 at
                    // 23:59:59.
                    var tasksQuery = new TaskListRequest
                    {
                        EmployeeId = employeeId,
                        From = string.Format("{0:yyyy-MM-ddTHH:mm:ss}", new DateTime(DateCalendar.Year, DateCalendar.Month, 1).Date),
                        Until = string.Format("{0:yyyy-MM-ddTHH:mm:ss}", new DateTime(DateCalendar.Year, DateCalendar.Month, 1).Date.AddMonths(1).AddSeconds(-1)),
                        WorkGroups = selctedWorkGroups,
                        AssignType = _isFromUnAsssignedList ? 2 : 1
                    };

                    var tasksResponse = ServiceManager.GetInstance().HttpRequest<TaskListResponse>(SoapMethod.GetTaskList, tasksQuery);
                    // A null response keeps the list cleared. The grid then shows no dots, but the
                    // method still reports success.
                    if (tasksResponse == null)
                    {
                        Common.ShowToast(AppResource.ServiceIsNotAvailable, 2);
                    }
                    else
                    {
                        var data = tasksResponse.EmployeeTasks;
                        _taskList = FilterTaskList(data);
                    }
                    _analytics.Track(Core.Enums.EnumAnalytics.CalendarPage);
                    return true;
                }
                if (_view == HomePage.BOOKINGS)
                {
                    _bookingList.Clear();

                    //Get Bookings
                    var queryBookingOverview = new BookingOverviewRequest
                    {
                        StartTime = string.Format("{0:yyyy-MM-ddTHH:mm:ss}", new DateTime(DateCalendar.Year, DateCalendar.Month, 1)),
                        EndTime = string.Format("{0:yyyy-MM-ddTHH:mm:ss}", new DateTime(DateCalendar.Year, DateCalendar.Month, 1).AddMonths(1).AddSeconds(-1)),
                        IncludeOptionalReservation = (Convert.ToInt32(Properties.GetApplicationProperty("OptionalBooking")) == 0)
                    };

                    // IncludeOptionalReservation is true exactly when the "OptionalBooking"
                    // setting is 0. The time range is built the same way as for tasks.
                    var bookingOverviewResponse =
                            ServiceManager.GetInstance().HttpRequest<BookingOverviewResponse>(SoapMethod.GetBookingList, queryBookingOverview);

                    if (bookingOverviewResponse == null)
                    {
                        Common.ShowToast(AppResource.ServiceIsNotAvailable, 2);
                    }
                    else
                    {
                        _bookingList = FilterBookingData(bookingOverviewResponse).ToList();
                    }
                    _analytics.Track(Core.Enums.EnumAnalytics.CalendarPage);
                    return true;
                }

                //Get Activities
                if (_view == HomePage.ACTIVITIES)
                {
                    _activityList.Clear();
                    // The employee id uses a null-conditional read, so a missing App.Employee
                    // sends no id instead of throwing.
                    var arg = new FindActivityRequest()
                    {
                        From = string.Format("{0:yyyy-MM-ddTHH:mm:ss}", new DateTime(DateCalendar.Year, DateCalendar.Month, 1)),
                        Until = string.Format("{0:yyyy-MM-ddTHH:mm:ss}", new DateTime(DateCalendar.Year, DateCalendar.Month, 1).AddMonths(1).AddSeconds(-1)),
                        EmployeeId = App.Employee?.EmployeeId
                    };

                    var response = ServiceManager.GetInstance().HttpRequest<FindActivityResponse>(SoapMethod.FindActivity, arg);
                    if (response == null)
                    {
                        Common.ShowToast(AppResource.ServiceIsNotAvailable, 2);

                    }
                    else
                    {
                        _activityList = FilterActivityData(response).ToList();

                    }
                    _analytics.Track(Core.Enums.EnumAnalytics.CalendarPage);
                    return true;
                }
                // Only reached when _view is none of the three pages, for example before
                // OnAppearing has set it.
                return false;
            }
            catch (Exception)
            {
                // Any failure, including JSON or setting conversion errors in the filters, is
                // reported only as false. The exception itself is not logged.
                return false;
            }
        }

        #endregion

        #region Click Events

        /// <summary>
        /// The arrows flash to half opacity for 200 ms before the month moves and a full refetch
        /// starts. Today refetches as well. A day cell only re-styles the cells already drawn,
        /// since its date lies in the displayed month.
        /// </summary>
        private async void TgrMonth_Tapped(object sender, EventArgs e)
        {
            if (sender.GetType() == typeof(Image) && ((Image)sender).StyleId == "Previous")
            {
                var senderItem = sender as Image;
                senderItem.Opacity = 0.5;
                await System.Threading.Tasks.Task.Delay(200);
                senderItem.Opacity = 1;
                // AddMonths clamps the day to the target month's length. Day 31 moved into a
                // 30-day month becomes day 30, and later moves keep the clamped day.
                DateCalendar = DateCalendar.AddMonths(-1);
                CallAPIAndSetData();
            }
            else if (sender.GetType() == typeof(Image) && ((Image)sender).StyleId == "Next")
            {
                var senderItem = sender as Image;
                senderItem.Opacity = 0.5;
                await System.Threading.Tasks.Task.Delay(200);
                senderItem.Opacity = 1;
                DateCalendar = DateCalendar.AddMonths(1);
                CallAPIAndSetData();
            }
            else if (sender.GetType() == typeof(LabelExt) && ((LabelExt)sender).StyleId == "Today")
            {
                // Today fetches the current month, as Previous and Next fetch theirs.
                SelectedDate = DateCalendar = DateTime.Now;
                CallAPIAndSetData();
            }
            else
            {
                // Any other sender that is not a RelativeLayout leaves both dates unchanged. It
                // still falls through to analytics and the refresh.
                if (sender is RelativeLayout myRelativeLayout)
                {
                    try
                    {
                        // StyleId holds DateTime.ToString() in the current culture, as written by
                        // GetDaysItem. ParseExact with a null provider also uses the current
                        // culture, so it succeeds only when that culture prints this exact
                        // pattern.
                        SelectedDate = DateCalendar = DateTime.ParseExact(myRelativeLayout.StyleId, "dd/MM/yyyy hh:mm tt", null); ;
                    }
                    catch (Exception)
                    {
                        // Fallback for cultures whose default format differs. Convert.ToDateTime
                        // parses with the current culture, which is the same one that produced the
                        // string.
                        SelectedDate = DateCalendar = Convert.ToDateTime(myRelativeLayout.StyleId);

                    }
                }

                // The day tap sets both dates, so the counters in RefreshCalanderView use the
                // tapped day.
                _analytics.Track(Core.Enums.EnumAnalytics.CalendarPage, "Day redirection", "Calendar");
                RefreshCalanderView();
            }
        }

        #endregion

        #region Generate Grid

        /// <summary>
        /// Called only after a successful fetch, because GetDaysItem reads the lists to pick dot
        /// visibility and colour.
        /// </summary>
        private void GenerateMonthCalendar()
        {
            gridCalendar.Children.Clear();
            DateTime dtMonthStart = new DateTime(DateCalendar.Year, DateCalendar.Month, 1);
            labelMonth.Text = Common.GetSentenceCase(DateCalendar.ToString("MMM yyyy", Common.GetCulturalInfo()));

            // get days
            int iColumn = (int)dtMonthStart.DayOfWeek - 1;
            // Columns run Monday to Sunday. DayOfWeek counts Sunday as 0, so subtracting 1 gives
            // -1 for Sunday, which is mapped to column 6. A month starting on a Wednesday (3)
            // therefore starts in column 2.
            int iRow = 0;

            if (iColumn < 0) iColumn = 6;

            // 42 cells is six weeks of seven days. That is the most any month needs: a 31-day
            // month starting on Sunday fills rows 0 to 5.
            for (int i = 0; i < 42; i++)
            {
                // The loop really ends when the date walks into the next month, so only the
                // month's own days get cells.
                if (DateCalendar.Month != dtMonthStart.Month)
                    break;

                RelativeLayout lyotDays = GetDaysItem(dtMonthStart);
                lyotDays.GestureRecognizers.Add(_tgrMonth);
                // Every cell gets the shared recognizer, so a tap reaches TgrMonth_Tapped with the
                // RelativeLayout as sender.
                gridCalendar.Children.Add(lyotDays, iColumn, iRow);

                dtMonthStart = dtMonthStart.AddDays(1);
                if (iColumn == 6)
                {
                    iColumn = 0;
                    iRow++;
                }
                else
                {
                    iColumn++;
                }
            }

            // The stats block is shown only for tasks. Bookings and activities keep it hidden
            // after OnAppearing hid it.
            ScrollMain.IsVisible = true;
            if (_view == HomePage.TASKS)
            {
                gridStats.IsVisible = true;
                StackStatsHeader.IsVisible = true;
            }
        }

        #endregion

        #region Generate Days

        /// <summary>
        /// Builds one day cell. The children are added in a fixed order: highlight image at index
        /// 0, day label at 1, dot at 2. RefreshCalanderView casts the children by these indexes, so
        /// changing the order breaks it.
        /// </summary>
        private RelativeLayout GetDaysItem(DateTime dtCal)
        {
            // StyleId stores the date as text. Tap handling and RefreshCalanderView parse it back
            // to learn which day a cell is.
            var myRelativeLayout = new RelativeLayout()
            {
                StyleId = dtCal.ToString(),
                HeightRequest = 45,
                WidthRequest = 45,
            };

            LabelExt labelDays = new LabelExt
            {
                Text = dtCal.Day.ToString(),
                CustomFont = Fonts.MontserratLight.ToString(),
                FontFamily = Fonts.MontserratLight.ToString(),
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                VerticalOptions = LayoutOptions.Fill,
                TextColor = Color.FromHex("#2e2e30"),
                StyleId = dtCal.ToString()
            };

            Image imgIcon = new Image();
            // The selected day gets a filled ellipse with white text unless it is today. Today
            // always gets the outline, even when selected. Every other day has no image source.
            if (dtCal.Date == SelectedDate.Date && dtCal.Date != DateTime.Now.Date)
            {
                imgIcon.Source = "ic_ellipse.png";
                labelDays.TextColor = Color.White;
            }
            else if (dtCal.Date == DateTime.Now.Date)
            {
                imgIcon.Source = "ic_ellipse_outline.png";
                labelDays.TextColor = Color.FromHex("#2e2e30");
            }

            // The image and label both fill the whole cell, with the label drawn above the image.
            myRelativeLayout.Children.Add(imgIcon,
                                  Constraint.Constant(0),
                                  Constraint.Constant(0),
                                  Constraint.RelativeToParent((parent) => { return parent.Width; }),
                                  Constraint.RelativeToParent((parent) => { return parent.Height; }));

            myRelativeLayout.Children.Add(labelDays,
                                  Constraint.Constant(0),
                                  Constraint.Constant(0),
                                  Constraint.RelativeToParent((parent) => { return parent.Width; }),
                                  Constraint.RelativeToParent((parent) => { return parent.Height; }));


            // The 4 by 4 dot takes its colour from GetDotColor. The dot's visibility is decided
            // below.
            var imgCircle = new ImageCircle
            {
                BackgroundColor = Color.FromHex(GetDotColor(dtCal)),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                StyleId = dtCal.ToString(),
                HeightRequest = 4,
                WidthRequest = 4,
            };

            // The dot spans the cell width and 10 units less than its height, and it is aligned to
            // the bottom centre inside that area.
            myRelativeLayout.Children.Add(imgCircle,
                                  Constraint.Constant(0),
                                  Constraint.Constant(0),
                                  Constraint.RelativeToParent((parent) => { return parent.Width; }),
                                  Constraint.RelativeToParent((parent) => { return parent.Height - 10; }));

            // With the activity link filter set to anything other than All, an activity day only
            // counts when it has linked tasks.
            var filterActivityLink = (ActivityLinkFilter)Convert.ToInt32(Properties.GetApplicationProperty("ActivityLinkFilter"));

            // Tasks and bookings show a dot when the day lies between their start and end dates.
            // Activities compare only the day of the year of each activity day's Period.From. For
            // any view, only the list belonging to the current _view is consulted.
            if (_view == HomePage.TASKS && _taskList.Exists(element => Common.InRange(dtCal.Date, element.From.Date, element.Until.Date)) ||
                _view == HomePage.BOOKINGS && _bookingList.Exists(element => Common.InRange(dtCal.Date, element.StartDateTime.Date, element.EndDateTime.Date)) ||
                (filterActivityLink == ActivityLinkFilter.All
                    ? _view == HomePage.ACTIVITIES && _activityList.Exists(element => element.Days.Exists(day => dtCal.Date.DayOfYear == day.Period.From.Date.DayOfYear))
                    : _view == HomePage.ACTIVITIES && _activityList.Exists(element => element.Days.Exists(day => dtCal.Date.DayOfYear == day.Period.From.Date.DayOfYear && day.HasLinkedTasks))))
            {
                imgCircle.IsVisible = true;
            }
            else
            {
                imgCircle.IsVisible = false;
            }
            return myRelativeLayout;
        }

        #endregion

        #region Calculate Numbers

        /// <summary>
        /// Counts not-completed tasks (Status other than 3) whose date range covers the day. For
        /// today, a task is due when its Until time of day has already passed: at 14:00, a task
        /// ending 12:00 counts and one ending 17:00 does not. Every such task on a past day counts,
        /// and none on a future day. Callers pass midnight dates so the comparisons with Today
        /// match.
        /// </summary>
        private int GetDueCount(DateTime selectedDate)
        {
            int count = 0;
            List<Task> myTasks = _taskList.FindAll(task => Common.InRange(selectedDate, task.From.Date, task.Until.Date) && task.Status != 3);

            foreach (var task in myTasks)
            {
                // The continue keeps today's tasks from reaching the past-day check below.
                if (selectedDate == DateTime.Today.Date)
                {
                    if (task.Until.TimeOfDay <= DateTime.Now.TimeOfDay)                    
                        count++;
                    
                    continue;
                }

                // Future days fall through without counting; GetPendingCount counts them instead.
                if (selectedDate < DateTime.Today.Date)
                {
                    count++;
                }
            }

            _dueCount = count;
            return count;
        }

        /// <summary>
        /// The mirror of GetDueCount over the same tasks. For today, a task is pending while its
        /// Until time of day is still ahead. Every such task on a future day counts, and none on a
        /// past day. So for any day, due plus pending equals the number of not-completed tasks
        /// covering it.
        /// </summary>
        private int GetPendingCount(DateTime selectedDate)
        {
            int count = 0;
            List<Task> myTasks = _taskList.FindAll(task => Common.InRange(selectedDate, task.From.Date, task.Until.Date) && task.Status != 3);

            foreach (var task in myTasks)
            {
                if (selectedDate == DateTime.Today.Date)
                {
                    if (task.Until.TimeOfDay > DateTime.Now.TimeOfDay)
                        count++;

                    continue;
                }

                if (selectedDate > DateTime.Today.Date)
                {
                    count++;
                }
            }

            _pendingCount = count;
            return count;
        }

        /// <summary>
        /// Completed means Status 3 with a date range covering the day. This is the set GetDueCount
        /// and GetPendingCount exclude.
        /// </summary>
        private int GetCompletedCount(DateTime selectedDate)
        {
            var count = _taskList.Count(task => task.Status == 3 && Common.InRange(selectedDate, task.From.Date, task.Until.Date));
            _completedCount = count;
            return count;
        }

        /// <summary>
        /// Bookings always get "#1097d9". Otherwise the colour is "#fcc110" if any task is due,
        /// "#1097d9" if none are due but some are pending, and "#00b149" if neither. The counts
        /// always come from _taskList, whichever view is active.
        /// </summary>
        private string GetDotColor(DateTime selectedDate)
        {
            var result = "#fcc110";

            if (_view == HomePage.BOOKINGS)
                return "#1097d9";

            // Each call runs both counters and so overwrites _dueCount and _pendingCount.
            if (GetDueCount(selectedDate) == 0)
                result = (GetPendingCount(selectedDate) != 0) ? "#1097d9" : "#00b149";

            return result;
        }

        #endregion

        #region Refresh

        /// <summary>
        /// Restyles the existing cells after a day tap without refetching. For tasks it also
        /// recomputes the counters for DateCalendar. Dot visibility set in GetDaysItem is left as
        /// it was; only dot colours change.
        /// </summary>
        private void RefreshCalanderView()
        {
            if (_view == HomePage.TASKS)
            {
                lblDueCount.Text = GetDueCount(DateCalendar.Date).ToString();
                lblCompletedCount.Text = GetCompletedCount(DateCalendar.Date).ToString();
                lblPendingCount.Text = GetPendingCount(DateCalendar.Date).ToString();

                gridStats.IsVisible = true;
                StackStatsHeader.IsVisible = true;
            }

            // Every grid child is cast to RelativeLayout, which holds because
            // GenerateMonthCalendar adds nothing else.
            foreach (var view in gridCalendar.Children)
            {
                // The child indexes match the order in which GetDaysItem added the image, label
                // and dot.
                RelativeLayout lyDays = (RelativeLayout)view;
                LabelExt labelDay = (LabelExt)lyDays.Children[1];
                Image imgVisibility = (Image)lyDays.Children[0];
                ImageCircle imgCircle = (ImageCircle)lyDays.Children[2];

                //Bring Design up-to-date
                DateTime dtLayout;
                // Uses the same two-step parse as the tap handler, for the same culture reasons.
                try
                {
                    dtLayout = DateTime.ParseExact(lyDays.StyleId, "dd/MM/yyyy hh:mm tt", null); ;
                }
                catch (Exception)
                {
                    dtLayout = Convert.ToDateTime(lyDays.StyleId);
                }

                // Same highlight rules as GetDaysItem, except that the selected day's dot turns
                // white. This keeps it visible on the filled ellipse instead of showing its data
                // colour.
                if (dtLayout.Date == SelectedDate.Date && dtLayout.Date != DateTime.Now.Date)
                {
                    imgVisibility.Source = "ic_ellipse.png";
                    labelDay.TextColor = Color.White;
                    imgCircle.BackgroundColor = Color.White;
                }
                else if (dtLayout.Date == DateTime.Now.Date)
                {
                    imgVisibility.Source = "ic_ellipse_outline.png";
                    labelDay.TextColor = Color.FromHex("#2e2e30");
                    imgCircle.BackgroundColor = Color.FromHex(GetDotColor(dtLayout));
                }
                else
                {
                    imgVisibility.Source = string.Empty;
                    labelDay.TextColor = Color.FromHex("#2e2e30");
                    imgCircle.BackgroundColor = Color.FromHex(GetDotColor(dtLayout));
                }
            }
        }

        #endregion

        # region Bookings List Calendar Filter
        /// <summary>
        /// Changes the response in place. Each reservation's EmployeeTasks is cut down to the
        /// current employee's tasks. A reservation then stays only if it is at a place marked
        /// IsShow in the stored "Places" setting, and either has tasks left or the booking link
        /// filter is All.
        /// </summary>
        private IList<BookingOverview> FilterBookingData(BookingOverviewResponse tempList)
        {
            var filterBookingLink = (BookingLinkFilter)Convert.ToInt32(Properties.GetApplicationProperty("BookingLinkFilter"));
            var outputList = new List<BookingOverview>();
            var filterPlaceList = JsonConvert.DeserializeObject<List<Place>>(Convert.ToString(Properties.GetApplicationProperty("Places")));

            tempList.Reservations.ForEach(b => b.EmployeeTasks = b.EmployeeTasks.Where(t => t.EmployeeId == App.Employee.EmployeeId).ToList());
            // The place test makes sure each kept reservation has a matching place, so the lookup
            // below finds one.
            tempList.Reservations = tempList.Reservations.Where(b => (b.EmployeeTasks.Count > 0 || filterBookingLink == BookingLinkFilter.All) && filterPlaceList.Where(r => r.IsShow).Any(r => r.Id == b.PlaceId)).ToList();

            foreach (var bookings in tempList.Reservations)
            {
                // SingleOrDefault throws if the stored places hold more than one entry with this
                // Id.
                bookings.PlaceName = filterPlaceList.SingleOrDefault(p => p.Id == bookings.PlaceId).Description;
                outputList.Add(bookings);
            }

            return outputList;
        }
        #endregion

        #region Activity Calendar Filter
        /// <summary>
        /// Keeps only activities whose location id matches a location marked IsShow in the stored
        /// "LOCATIONS" JSON. Activities with a null Location throw here.
        /// </summary>
        private IList<ActivityDetail> FilterActivityData(FindActivityResponse rawData)
        {
            var Locations = JsonConvert.DeserializeObject<List<LocationDetails>>(Convert.ToString(Properties.GetApplicationProperty("LOCATIONS")));

            // Location settings are read once per call, and the match uses Equals on the ids.
            var data = rawData.Activities.Where(b => Locations.Where(r => r.IsShow).Any(r => r.Id.Equals(b.Location.LocationId))).ToList();

            return data;
        }
        #endregion

        #region Task Calendar Filter
        /// <summary>
        /// Applies the stored task filters in order: status first, then one exclusion per task link
        /// setting. A link setting that is missing, or not 0, filters nothing.
        /// </summary>
        private List<Task> FilterTaskList(IList<Task> employeeTask)
        {
            IList<Task> tempList = employeeTask;

            //Filter Tasks By Status
            var filterTaskStatus = (TaskStatusFilter)Convert.ToInt32(Properties.GetApplicationProperty("TaskStatusFilter"));

            // The Completed filter keeps Status 3 only, and every other non-All value keeps
            // everything except Status 3.
            if (filterTaskStatus != TaskStatusFilter.All)
            {
                tempList = filterTaskStatus == TaskStatusFilter.Completed ? tempList.Where(fts => fts.Status == 3).ToList() : tempList.Where(fts => fts.Status != 3).ToList();
            }

            //Filter Task Referrals
            if (Properties.KeyExistInApplicationProperty("TaskLinkBooking") && Convert.ToInt32(Properties.GetApplicationProperty("TaskLinkBooking")) == 0)
            {
                // Setting "TaskLinkBooking" to 0 drops tasks of Type 0.
                tempList = tempList.Where(ftl => ftl.Type != 0).ToList();
            }

            // Setting "TaskLinkOther" to 0 drops every type in the list below. Types 0 and 7 are
            // left to the other two settings.
            if (Properties.KeyExistInApplicationProperty("TaskLinkOther") && Convert.ToInt32(Properties.GetApplicationProperty("TaskLinkOther")) == 0)
            {
                List<int> otherTaskType = new List<int>() { 1, 2, 3, 4, 5, 6, 8, 9, 10 };
                tempList = tempList.Where(ftl => !otherTaskType.Contains(ftl.Type)).ToList();//if key exists and is 0 dont show other type of tasks
            }

            // Setting "TaskLinkRental" to 0 drops tasks of Type 7.
            if (Properties.KeyExistInApplicationProperty("TaskLinkRental") && Convert.ToInt32(Properties.GetApplicationProperty("TaskLinkRental")) == 0)
            {
                //Rental
                tempList = tempList.Where(ftl => ftl.Type != 7).ToList();
            }

            return tempList.ToList();
        }

        #endregion

        #region Events

        /// <summary>
        /// Passes the chosen day back to the root list page by setting its flags and CurrentDate,
        /// then pops this page. The list page acts on the flags when it reappears.
        /// </summary>
        private void Save_OnClicked(object sender, EventArgs e)
        {
            if (_view == HomePage.TASKS)
            {

                // From the unassigned list, only the refresh flag is set; its date is not changed.
                if (Navigation.NavigationStack[0].GetType() == typeof(UnassignedTaskListPage))
                {
                    UnassignedTaskListPage unassignedListpage = Navigation.NavigationStack[0] as UnassignedTaskListPage;
                    if (unassignedListpage != null)
                    {
                        unassignedListpage.IsUpdateCalendar = true;
                    }
                }
                else
                {
                    // The as-casts quietly skip a root page of another type, and the page is still
                    // popped.
                    TaskListPage listpage = Navigation.NavigationStack[0] as TaskListPage;
                    if (listpage != null)
                    {
                        listpage.IsUpdateCalendar = true;
                        listpage.CurrentDate = SelectedDate;
                        listpage.UpdateLabelCurrentDate();
                    }
                }
            }
            else if (_view == HomePage.BOOKINGS)
            {
                BookingListPage listpage = Navigation.NavigationStack[0] as BookingListPage;
                if (listpage != null)
                {
                    listpage.IsUpdateCalendar = true;
                    listpage.CurrentDate = SelectedDate;
                    listpage.UpdateLabelCurrentDate();
                    // The list page takes the new day's groups when it shows again.
                    listpage.IsOnlyRefreshList = true;
                }
            }
            else if (_view == HomePage.ACTIVITIES)
            {
                ActivityListPage listpage = Navigation.NavigationStack[0] as ActivityListPage;
                if (listpage != null)
                {
                    listpage.IsUpdateCalendar = true;
                    listpage.CurrentDate = SelectedDate;
                    listpage.UpdateLabelCurrentDate();
                }
            }

            // PopAsync is not awaited, so the handler returns before the page has gone.
            Navigation.PopAsync();
        }

        #endregion

        #endregion

    }

}
