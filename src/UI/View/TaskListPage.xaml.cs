/*
 * Shows a day-by-day task list with a horizontal strip of day tiles above it, and keeps the
 * selected day, the list data and the strip in step. The constructor restores the last selected
 * date from an application property. The first OnAppearing builds the strip, loads data on a
 * worker thread and scrolls the strip to the selected tile. Tapping a tile restyles the old and
 * new tiles, sets CurrentDate and calls UpdateLabelCurrentDate, which stores the date, passes it
 * to the view model and reloads data. Scrolling near the strip's right end appends seven more
 * days, and MessagingCenter messages update a task's status in place and the notification toolbar
 * icon.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Task = System.Threading.Tasks.Task;
using XLabs.Forms.Controls;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Booking;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using System.Threading.Tasks;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class TaskListPage : ContentPage
    {
        #region Other Properties
        /// <summary>
        /// Width in device units of each day tile and of the Frame inside it; the scroll threshold
        /// and tile counts below are easiest to reason about in multiples of this.
        /// </summary>
        private readonly int _dateFrameSize = 50;
        /// <summary>
        /// View model bound as BindingContext; it supplies the GetData and FilterData commands, the
        /// selected date and the task and booking lists.
        /// </summary>
        private readonly TaskflowMainPageViewModel _oModel;
        /// <summary>
        /// Tile of the selected day. TapGestureRecognizer_Tapped reads its children by index (0 is
        /// the ellipse Image, 1 the Frame) to reset its look, and GotoCurrentDate scrolls to it.
        /// </summary>
        private RelativeLayout _lastLayout;
        /// <summary>
        /// True until the first OnAppearing has built the controls and loaded data; later
        /// appearances only refresh according to IsReloadData and IsOnlyRefreshList.
        /// </summary>
        private bool _firstTimeLoad = true;
        /// <summary>
        /// Tap guard against double navigation: cleared when a list item or the date header is
        /// tapped and set again on each OnAppearing, so further taps do nothing until the page
        /// shows again.
        /// </summary>
        private bool _flagGesture = true;
        /// <summary>
        /// First date not yet in the strip; the append branch of GenerateCalendar starts here and
        /// moves it forward by the number of days it adds.
        /// </summary>
        private DateTime _lastDateLoaded;
        /// <summary>
        /// Set from outside; together with IsOnlyRefreshList it decides in OnAppearing whether to
        /// reload through GetData or only re-apply the filter.
        /// </summary>
        public bool IsReloadData { get; set; } = false;
        private IAnalyticsService _analytics;
        #endregion
        #region Constructors

        public TaskListPage()
        {
            InitializeComponent();
            _analytics = DependencyService.Get<IAnalyticsService>();
            this.Style = Common.GetNavigationBarStyle();
            var view = HomePage.TASKS;
            _oModel = new TaskflowMainPageViewModel(view);
            BindingContext = _oModel;
            _oModel.View = view;
            try
            {
                // The stored value is first parsed as text in the "dd/MM/yyyy hh:mm tt" pattern
                // with the current culture; if that throws, Convert.ToDateTime is tried instead,
                // which covers a DateTime stored by UpdateLabelCurrentDate whose text does not
                // match the pattern.
                CurrentDate = DateTime.ParseExact(Convert.ToString(Properties.GetApplicationProperty("SetDate", false)), "dd/MM/yyyy hh:mm tt", null);
            }
            catch (Exception ex)
            {
                CurrentDate = Convert.ToDateTime(Properties.GetApplicationProperty("SetDate", false));
                Console.WriteLine(ex);
            }
            // Toolbar icons are set on the main thread: the notification icon is highlighted while
            // the HasNotification property is true, and the filter icon is filled when a task
            // filter (or a booking filter for other views) is applied. OnAppearing repeats this
            // block so the icons follow changes made on other pages.
            Device.BeginInvokeOnMainThread(() =>
            {
                ToolNotification.Icon = Convert.ToBoolean(Properties.GetApplicationProperty("HasNotification", false)) ? "icn_topbar_notifications_highlighted.png" : "icn_topbar_notifications.png";

                if (_oModel.View == HomePage.TASKS)
                {
                    ToolFilter.Icon = Common.IsTaskFilerApplied(false) ? "icn_topbar_filter_fill.png" : "icn_topbar_filter.png";
                }
                else
                {
                    ToolFilter.Icon = Common.IsBookingFilerApplied() ? "icn_topbar_filter_fill.png" : "icn_topbar_filter.png";
                }
            });
            NavigationPage.SetBackButtonTitle(this, string.Empty);

        }

        #endregion

        #region Other method       

        /// <summary>
        /// Selected day; changed by tapping a tile and set to midnight by GenerateCalendar when it
        /// builds the selected day's tile.
        /// </summary>
        public DateTime CurrentDate { get; set; }
        public string TaskId { get; set; }

        /// <summary>
        /// When true, UpdateLabelCurrentDate also rebuilds the strip. TapGestureRecognizer_Tapped
        /// clears it around its own call so the tiles it is restyling are not replaced;
        /// GenerateCalendar leaves it true once it has built the selected tile.
        /// </summary>
        public bool IsUpdateCalendar { get; set; }
        public bool IsOnlyRefreshList { get; set; }
        /// <summary>
        /// The header gets a "Today, " prefix only when CurrentDate equals today's midnight, then
        /// the two-digit day, the first three letters of the resource month name and the four-digit
        /// year, all upper-cased. The date is then stored in SetDate for the constructor to
        /// restore, passed to the view model, and GetData runs if it can execute.
        /// </summary>
        public void UpdateLabelCurrentDate()
        {
            var todayTxt = CurrentDate == DateTime.Now.Date ? AppResource.Today + ", " : string.Empty;
            LabelCurrentDate.Text = todayTxt.ToUpper() + CurrentDate.ToString("dd ").ToUpper() + Common.GetMonthStringFromResource(CurrentDate).Substring(0, 3).ToUpper() + CurrentDate.ToString(" yyyy").ToUpper();
            Properties.SetApplicationProperty("SetDate", CurrentDate);
            _oModel.SelectedDate = CurrentDate;
            if (_oModel.GetData.CanExecute(null)) _oModel.GetData.Execute(null);
            if (IsUpdateCalendar)
            {
                // Rebuilding with firstTimeLoad true clears the strip and restarts seven days
                // before the new CurrentDate, with 7 days ahead when stackMain is narrower than
                // 500 and 30 otherwise, so _lastLayout ends up on the new selection.
                GenerateCalendar(stackMain.Width < 500 ? 7 : 30, true);
            }
        }
        /// <summary>
        /// Waits the given milliseconds, then runs the action unless it is null; GotoCurrentDate
        /// uses it to delay scrolling by 100 ms.
        /// </summary>
        protected static async Task WaitAndExecute(int milisec, Action actionToExecute)
        {
            await Task.Delay(milisec);
            actionToExecute?.Invoke();
        }
        /// <summary>
        /// The back press is always consumed by returning true; instead a Yes/No dialog runs on the
        /// main thread and, on Yes, the Android process is ended with its own process id.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var result = await DisplayAlert(AppResource.ExitApp, AppResource.ExitMessage, AppResource.Yes,
                    AppResource.No);
                if (result)
                {
                    Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                }
            });
            return true;
        }
        /// <summary>
        /// Logs the screen close when tracing is on and drops the ApplyFilter subscription, so
        /// status messages from cells are not handled while the page is hidden; OnAppearing
        /// subscribes again.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_CLOSE, "Task List Page");
            MessagingCenter.Unsubscribe<TaskFastCell, string>(this, "ApplyFilter");
        }

        /// <summary>
        /// Each size change, for example a rotation, re-centres the strip on the selected tile.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            GotoCurrentDate();
        }

        protected override async void OnAppearing()
        {
            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_OPEN, "Task List Page");
            // Subscriptions are made on every appearance because OnDisappearing removes the
            // ApplyFilter one.
            MessagingCenter.Subscribe<TaskFastCell, string>(this, "ApplyFilter", ApplyFilterToList);
            MessagingCenter.Subscribe<string, string>(this, "UpdateNotification", UpdateNotification);
            _flagGesture = true;
            // First appearance: build the header and a seven-day strip, then run GetData on a
            // worker thread and, back on the main thread, rebuild the strip with 7 or 30 days
            // ahead depending on width, show it and scroll to the selected tile.
            if (_firstTimeLoad)
            {
                LoadControls();
                _firstTimeLoad = false;
                // Awaiting the worker means the App.EntityId check below runs only after GetData
                // has returned.
                await Task.Run(() =>
                {
                    _oModel.GetData.Execute(null);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (stackMain.Width < 500)
                            GenerateCalendar(7);
                        else
                            GenerateCalendar(30);
                        stackMain.IsVisible = true;
                        GotoCurrentDate();
                    });
                });
                // When App.EntityId is set, that task's detail page is opened if the network is
                // available, otherwise a toast is shown; in both cases the three App notification
                // fields are cleared afterwards.
                if (App.EntityId != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (!Common.IsNetworkAvailable())
                        {
                            Common.ShowToast(AppResource.NoInternet, 2);
                        }
                        else
                        {
                            Navigation.PushAsync(new TaskDetailPage(App.EntityId));
                        }
                        App.NotificationType = null;
                        App.SubNotificationType = null;
                        App.EntityId = null;
                    });
                }

            }
            else
            {
                // Later appearances: with both flags true the data is reloaded on a worker thread
                // and both flags are cleared; with only IsOnlyRefreshList the current data is
                // re-filtered. The first branch clears IsOnlyRefreshList, so the second cannot
                // also run in the same call, and with neither flag nothing is reloaded.
                if (IsReloadData && IsOnlyRefreshList)
                {
                    await Task.Run(() =>
                    {
                        _oModel.GetData.Execute(null);
                    });
                    IsOnlyRefreshList = false;
                    IsReloadData = false;
                }
                if (IsOnlyRefreshList && !IsReloadData)
                {
                    _oModel.FilterData.Execute(null);
                    IsOnlyRefreshList = false;
                }
            }
            base.OnAppearing();
            _analytics.Track(EnumAnalytics.TaskListPage);
            Device.BeginInvokeOnMainThread(() =>
            {
                ToolNotification.Icon = Convert.ToBoolean(Properties.GetApplicationProperty("HasNotification", false)) ? "icn_topbar_notifications_highlighted.png" : "icn_topbar_notifications.png";

                if (_oModel.View == HomePage.TASKS)
                {
                    ToolFilter.Icon = Common.IsTaskFilerApplied(false) ? "icn_topbar_filter_fill.png" : "icn_topbar_filter.png";
                }
                else
                {
                    ToolFilter.Icon = Common.IsBookingFilerApplied() ? "icn_topbar_filter_fill.png" : "icn_topbar_filter.png";
                }
            });
        }

        /// <summary>
        /// Handles "ApplyFilter" messages of the form "taskId|status"; for example "42|3" sets task
        /// 42's Status to 3 and shows the done toast, while any other status shows the undone
        /// toast. SingleOrDefault throws if two tasks share the id, and with no match myTask is
        /// null so the assignment throws.
        /// </summary>
        private void ApplyFilterToList(TaskFastCell obj, string newStatus)
        {
            var taskId = newStatus.Split('|')[0];
            var taskStatus = Convert.ToInt32(newStatus.Split('|')[1]);
            var myTask = _oModel.TaskList.EmployeeTasks.SingleOrDefault(t => t.Id == taskId);
            myTask.Status = taskStatus;
            Device.BeginInvokeOnMainThread(() =>
            {
                // FilterData re-applies the current filter so the changed status moves the task as
                // the filter requires, and the loader is hidden here.
                _oModel.FilterData.Execute(null);
                Common.DisplayLoader(false);
                if (taskStatus == 3)
                    Common.ShowToast(AppResource.TaskMarkAsDoneSuccessfully, 2);
                else
                    Common.ShowToast(AppResource.TaskMarkAsUnDone, 2);
            });
        }

        /// <summary>
        /// Runs once on the first appearance: sets the header text the same way as
        /// UpdateLabelCurrentDate but without storing the date or reloading, attaches the header
        /// tap that opens CalendarPage, and builds a first seven-day strip.
        /// </summary>
        void LoadControls()
        {
            var todayTxt = CurrentDate == DateTime.Now.Date ? AppResource.Today + ", " : string.Empty;
            LabelCurrentDate.Text = todayTxt.ToUpper() + CurrentDate.ToString("dd ").ToUpper() + Common.GetMonthStringFromResource(CurrentDate).Substring(0, 3).ToUpper() + CurrentDate.ToString(" yyyy").ToUpper();
            var tgrCalendar = new TapGestureRecognizer();
            tgrCalendar.Tapped += TgrCalendar_Tapped;
            LayCurrentDate.GestureRecognizers.Add(tgrCalendar);
            GenerateCalendar(7, true);
        }

        /// <summary>
        /// Handles "UpdateNotification": the message is read as an integer and only a count above
        /// zero sets HasNotification and highlights the icon. Null, zero or negative counts change
        /// nothing, and non-numeric text makes Convert.ToInt32 throw, which is caught and written
        /// to the console.
        /// </summary>
        void UpdateNotification(string oModel, string message)
        {
            if (ToolNotification == null) return;
            try
            {
                if (message == null || !(Convert.ToInt32(message) > 0)) return;
                Properties.SetApplicationProperty("HasNotification", true);
                Device.BeginInvokeOnMainThread(() =>
                {
                    ToolNotification.Icon = "icn_topbar_notifications_highlighted.png";
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception in UpdateNotification::--" + ex);
            }
        }

        /// <summary>
        /// Without network the selection is cleared and a toast is shown. Otherwise the
        /// _flagGesture guard lets one tap through until the next OnAppearing; a null item returns
        /// after the flag is already cleared, so taps stay blocked until then.
        /// </summary>
        private void ListTask_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (!Common.IsNetworkAvailable())
            {
                (sender as ListView).SelectedItem = null;
                Common.ShowToast(AppResource.NoInternet, 2);
            }
            else
            {
                if (!_flagGesture) return;
                _flagGesture = false;
                if (e.Item == null) return;
                Logger.Log("On list item tapped task details object =>" + e.Item?.GetType(), null);
                Navigation.PushAsync(new TaskDetailPage((e.Item as TaskDetails).Id));
                // The colour from GetColor picks the analytics label: "#00b149" is tracked as
                // Completed, "#1097d9" as Due and "#fcc110" as Pending, and any other colour
                // tracks nothing. Clearing SelectedItem afterwards lets the same row be tapped
                // again.
                if ((e.Item as TaskDetails).GetColor().Equals("#00b149"))
                    _analytics.Track(EnumAnalytics.TaskListPage, "Task opened", "Completed");
                else if ((e.Item as TaskDetails).GetColor().Equals("#1097d9"))
                    _analytics.Track(EnumAnalytics.TaskListPage, "Task opened", "Due");
                else if ((e.Item as TaskDetails).GetColor().Equals("#fcc110"))
                    _analytics.Track(EnumAnalytics.TaskListPage, "Task opened", "Pending");
                (sender as ListView).SelectedItem = null;
            }
        }
        private void MenuItem_OnClicked(object sender, EventArgs e)
        {
            // Opens the filter page for the current view; the filter icon is refreshed by
            // OnAppearing when this page shows again.
            Navigation.PushAsync(new TaskFilterPage(_oModel.View));
        }

        private void Notification_OnClicked(object sender, EventArgs e)
        {
            // The flag is cleared before navigating so the constructor and OnAppearing show the
            // plain icon until a new positive count arrives.
            Properties.SetApplicationProperty("HasNotification", false);
            ToolNotification.Icon = "icn_topbar_notifications.png";
            Navigation.PushAsync(new NotificationList());
        }
        private void Search_OnClicked(object sender, EventArgs e)
        {
            // The search page gets the list that matches the current view: the task list for
            // TASKS, the booking list otherwise.
            Navigation.PushAsync(_oModel.View == HomePage.TASKS ? new SearchPage(_oModel.View, _oModel.TaskList, false) : new SearchPage(_oModel.View, _oModel.BookingList, false));
        }

        /// <summary>
        /// With firstTimeLoad true the strip is cleared and built from CurrentDate minus 7 up to,
        /// but not including, CurrentDate plus calCount, so calCount 7 gives 14 tiles and 30 gives
        /// 37. With false, calCount tiles are appended from _lastDateLoaded, which then moves
        /// forward. Exceptions are logged and leave the strip as far as it was built.
        /// </summary>
        private void GenerateCalendar(int calCount, bool firstTimeLoad = false)
        {
            try
            {
                if (firstTimeLoad)
                {
                    StackCalendar.Children.Clear();
                    for (DateTime day = CurrentDate.AddDays(-7); day < CurrentDate.AddDays(calCount); day = day.AddDays(1))
                    {
                        var lblDay = new LabelExt
                        {
                            Text = Common.GetDayText(day.DayOfWeek),
                            BackgroundColor = Color.Transparent,
                            TextColor = Color.FromHex("#898989"),
                            CustomFont = Fonts.MontserratRegular.ToString(),
                            FontFamily = Fonts.MontserratRegular.ToString(),
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(LabelExt)),
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalOptions = LayoutOptions.CenterAndExpand
                        };
                        var lblDate = new LabelExt
                        {
                            Text = day.Date.ToString("dd"),
                            BackgroundColor = Color.Transparent,
                            TextColor = Color.FromHex("#898989"),
                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(LabelExt)),
                            CustomFont = Fonts.MontserratLight.ToString(),
                            FontFamily = Fonts.MontserratLight.ToString(),
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            Margin = new Thickness(2, 4, 2, 2)
                        };
                        var imgLast = new Image { Source = "ic_ellipse_outline.png", IsVisible = false };

                        // Other days show an outline ellipse only when they are today. The
                        // selected day shows a filled ellipse with a white date, or an outline
                        // with a grey date when the selected day is today.
                        if (day.Date != CurrentDate.Date)
                        {
                            imgLast.Source = "ic_ellipse_outline.png";
                            lblDate.TextColor = Color.FromHex("#898989");
                            imgLast.IsVisible = day.Date == DateTime.Now.Date;
                        }
                        else
                        {
                            imgLast.Source = CurrentDate.Date == DateTime.Now.Date ?
                                "ic_ellipse_outline.png" : "ic_ellipse.png";
                            lblDate.TextColor = CurrentDate.Date == DateTime.Now.Date ?
                                Color.FromHex("#898989") : Color.White;

                            imgLast.IsVisible = true;
                        }
                        // StyleId holds the day as "ddMMyyyy"; TapGestureRecognizer_Tapped parses
                        // it back from the Frame to learn which day a tile stands for.
                        var layoutDateTime = new Frame
                        {
                            HeightRequest = 60,
                            BackgroundColor = Color.Transparent,
                            MinimumHeightRequest = 60,
                            WidthRequest = _dateFrameSize,
                            MinimumWidthRequest = _dateFrameSize,
                            Padding = 0,
                            Content = new StackLayout
                            {
                                Children = { lblDay, lblDate },
                                Padding = 0
                            },
                            HasShadow = false,
                            StyleId = day.ToString("ddMMyyyy")
                        };

                        var relLayout = new RelativeLayout
                        {
                            HeightRequest = 60,
                            MinimumHeightRequest = 60,
                            WidthRequest = _dateFrameSize,
                            MinimumWidthRequest = _dateFrameSize,
                            Padding = 0,
                            StyleId = day.ToString("ddMMyyyy")
                        };

                        // The selected day's tile becomes _lastLayout so GotoCurrentDate centres
                        // on it and the next tile tap can reset it; CurrentDate and the view
                        // model's date are trimmed to midnight.
                        if (day.Date == CurrentDate.Date)
                        {
                            _lastLayout = relLayout;
                            IsUpdateCalendar = false;
                            CurrentDate = day.Date;
                            _oModel.SelectedDate = CurrentDate;
                            IsUpdateCalendar = true;
                        }

                        var tgrImgDate = new TapGestureRecognizer();
                        tgrImgDate.Tapped += TapGestureRecognizer_Tapped;
                        relLayout.GestureRecognizers.Add(tgrImgDate);
                        // Child order matters: the Image is added first (index 0) and the Frame
                        // second (index 1), and TapGestureRecognizer_Tapped reads both by these
                        // indices. The ellipse sits 15 units down with two-thirds of the tile
                        // height.
                        relLayout.Children.Add(imgLast,
                            Constraint.Constant(0), // X coordinate
                            Constraint.Constant(15), // Y coordinate
                            Constraint.RelativeToParent(parent => parent.Width),
                            Constraint.RelativeToParent(parent => parent.Height / 1.5));

                        relLayout.Children.Add(layoutDateTime,
                            Constraint.Constant(0), // X coordinate
                            Constraint.Constant(0), // Y coordinate
                            Constraint.RelativeToParent(parent => parent.Width),
                            Constraint.RelativeToParent(parent => parent.Height));
                        StackCalendar.Children.Add(relLayout);
                        // The append branch continues from CurrentDate+calCount, the first day
                        // after this range.
                        _lastDateLoaded = CurrentDate.AddDays(calCount);
                        // After the last day of a month a label with the next day's abbreviated
                        // month name, in the app's culture, is inserted into the strip.
                        if (!Common.IsLastDayOfMonth(day)) continue;
                        StackCalendar.Children.Add(GetMonthLbl(day.AddDays(1).ToString("MMM", Common.GetCulturalInfo())));
                    }
                }
                else
                {
                    // Appended tiles are never the selected one: the ellipse is visible only on
                    // today and then as an outline. For example, after a first build with calCount
                    // 7, _lastDateLoaded is CurrentDate plus 7, so this loop adds CurrentDate plus
                    // 7 to plus 13.
                    for (DateTime day = _lastDateLoaded; day < _lastDateLoaded.AddDays(calCount); day = day.AddDays(1))
                    {
                        var lblDay = new LabelExt
                        {
                            Text = Common.GetDayText(day.DayOfWeek),
                            BackgroundColor = Color.Transparent,
                            TextColor = Color.FromHex("#898989"),
                            CustomFont = Fonts.MontserratRegular.ToString(),
                            FontFamily = Fonts.MontserratRegular.ToString(),
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(LabelExt)),
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalOptions = LayoutOptions.CenterAndExpand
                        };
                        var lblDate = new LabelExt
                        {
                            Text = day.Date.ToString("dd"),
                            BackgroundColor = Color.Transparent,
                            TextColor = Color.FromHex("#898989"),
                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(LabelExt)),
                            CustomFont = Fonts.MontserratLight.ToString(),
                            FontFamily = Fonts.MontserratLight.ToString(),
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            Margin = new Thickness(2, 4, 2, 2)
                        };
                        var layoutDateTime = new Frame
                        {
                            HeightRequest = 60,
                            BackgroundColor = Color.Transparent,
                            MinimumHeightRequest = 60,
                            WidthRequest = _dateFrameSize,
                            MinimumWidthRequest = _dateFrameSize,
                            Padding = 0,
                            Content = new StackLayout
                            {
                                Children = { lblDay, lblDate },
                                Padding = 0
                            },
                            HasShadow = false,
                            StyleId = day.ToString("ddMMyyyy")
                        };

                        var relLayout = new RelativeLayout
                        {
                            HeightRequest = 60,
                            MinimumHeightRequest = 60,
                            WidthRequest = _dateFrameSize,
                            MinimumWidthRequest = _dateFrameSize,
                            Padding = 0,
                            StyleId = day.ToString("ddMMyyyy")
                        };
                        // Added before the Frame so it keeps index 0, as
                        // TapGestureRecognizer_Tapped expects.
                        relLayout.Children.Add(new Image
                        {
                            Source = day.Date == DateTime.Now.Date ?
                                "ic_ellipse_outline.png" : "ic_ellipse.png",
                            IsVisible = day.Date == DateTime.Now.Date
                        }, Constraint.Constant(0), // X coordinate
                            Constraint.Constant(13), // Y coordinate
                            Constraint.RelativeToParent(parent => parent.Width),
                            Constraint.RelativeToParent(parent =>
                           parent.Height / 1.5));

                        relLayout.Children.Add(layoutDateTime,
                            Constraint.Constant(0), // X coordinate
                            Constraint.Constant(0), // Y coordinate
                            Constraint.RelativeToParent(parent => parent.Width),
                            Constraint.RelativeToParent(parent => parent.Height));

                        var tgrImgDate = new TapGestureRecognizer();
                        tgrImgDate.Tapped += TapGestureRecognizer_Tapped;
                        relLayout.GestureRecognizers.Add(tgrImgDate);
                        StackCalendar.Children.Add(relLayout);

                        if (!Common.IsLastDayOfMonth(day)) continue;
                        StackCalendar.Children.Add(GetMonthLbl(day.AddDays(1).ToString("MMM", Common.GetCulturalInfo())));
                    }
                    // Moves the boundary past the days just added, so in the example above it
                    // becomes CurrentDate plus 14 for the next append.
                    _lastDateLoaded = _lastDateLoaded.AddDays(calCount);
                }
            }
            catch (Exception e)
            {
                Logger.Log("Exception in LoadControls : " + e.Message, null);
            }
        }

        /// <summary>
        /// Builds the bold, centred month label that separates months in the strip; the name is put
        /// into sentence case first.
        /// </summary>
        private LabelExt GetMonthLbl(string monthName)
        {
            var lblMonth = new LabelExt
            {
                Text = Common.GetSentenceCase(monthName),
                CustomFont = Fonts.MontserratBold.ToString(),
                FontFamily = Fonts.MontserratBold.ToString(),
                FontSize = 15,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Fill,
                TextColor = Color.FromHex("#1097d9"),
                Margin = new Thickness(10, 0, 10, 0)
            };
            return lblMonth;
        }

        /// <summary>
        /// Waits 100 ms, then starts an animated scroll that centres _lastLayout in the strip; the
        /// returned task is not awaited, and exceptions thrown by the call itself are swallowed.
        /// </summary>
        async void GotoCurrentDate()
        {
            await WaitAndExecute(100, () =>
            {
                try
                {
                    ScrollCalendar.ScrollToAsync(_lastLayout, ScrollToPosition.Center, true);
                }
                catch (Exception)
                {

                }
            });
        }

        /// <summary>
        /// Opens CalendarPage on the selected date; the _flagGesture guard allows one open until
        /// the next OnAppearing.
        /// </summary>
        private void TgrCalendar_Tapped(object sender, EventArgs e)
        {
            if (!_flagGesture) return;
            _flagGesture = false;
            Navigation.PushAsync(new CalendarPage(CurrentDate));
        }
        /// <summary>
        /// Appends seven more days once the horizontal offset is within 50 units of the end. For
        /// example, content 1000 wide in a view 400 wide gives a threshold of 550. Each append adds
        /// at least 350 units of tiles, so the threshold moves past the current offset.
        /// </summary>
        private void ScrollCalendar_Scrolled(object sender, ScrolledEventArgs e)
        {
            var scrollView = sender as ScrollView;
            var max = scrollView.ContentSize.Width - scrollView.Width - 50;
            if (max <= e.ScrollX)
            {
                GenerateCalendar(7);
            }
        }

        /// <summary>
        /// Tapping the selected tile again does nothing. The previous tile's date label returns to
        /// grey light text and its ellipse stays only if it is today; its day comes from its
        /// Frame's StyleId.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (_lastLayout == (sender as RelativeLayout)) return;
            if (_lastLayout != null)
            {
                var dateDefault = DateTime.ParseExact((((_lastLayout.Children[1] as Frame)).StyleId), "ddMMyyyy", CultureInfo.InvariantCulture);
                var lblDate = ((_lastLayout.Children[1] as Frame).Content as StackLayout).Children[1] as LabelExt;
                lblDate.TextColor = Color.FromHex("898989");
                lblDate.BackgroundColor = Color.Transparent;
                lblDate.CustomFont = Fonts.MontserratLight.ToString();
                lblDate.FontFamily = Fonts.MontserratLight.ToString();
                (_lastLayout.Children[0] as Image).IsVisible = dateDefault.Date == DateTime.Now.Date;
            }
            Frame uiFrame = (((sender as RelativeLayout).Children[1] as Frame));

            // CurrentDate is set from the tapped Frame's StyleId and UpdateLabelCurrentDate
            // updates the header, stored date and data with IsUpdateCalendar false, because a
            // rebuild would clear the strip and replace the tile restyled below.
            IsUpdateCalendar = false;
            CurrentDate = DateTime.ParseExact(uiFrame.StyleId, "ddMMyyyy", CultureInfo.InvariantCulture);
            UpdateLabelCurrentDate();
            IsUpdateCalendar = true;

            // The new tile gets a white date on a filled ellipse unless it is today, where the
            // date stays grey on an outline; it then becomes _lastLayout and is scrolled into the
            // centre.
            var lbl = ((uiFrame.Content as StackLayout).Children[1] as LabelExt);
            lbl.TextColor = CurrentDate.Date != DateTime.Now.Date ? Color.FromHex("ffffff") : Color.FromHex("#898989");
            lbl.CustomFont = Fonts.RobotoMedium.ToString();
            lbl.FontFamily = Fonts.RobotoMedium.ToString();
            ((sender as RelativeLayout).Children[0] as Image).IsVisible = true;
            ((sender as RelativeLayout).Children[0] as Image).Source = CurrentDate.Date != DateTime.Now.Date ? "ic_ellipse.png" : "ic_ellipse_outline.png";
            _lastLayout = (sender as RelativeLayout);
            _analytics.Track(EnumAnalytics.TaskListPage, "Day redirection", "Homescreen");
            GotoCurrentDate();
        }

        /// <summary>
        /// With network the data is reloaded through GetData on a worker thread; without it only a
        /// toast is shown and the list keeps its current data.
        /// </summary>
        private async void OnRefresh_Clicked(object sender, EventArgs e)
        {
            if (Common.IsNetworkAvailable())
            {
                await Task.Run(() =>
                {
                    _oModel.GetData.Execute(null);
                });
            }
            else
            {
                Common.ShowToast(AppResource.NoInternet, 2);
            }
        }
        #endregion
    }
}
