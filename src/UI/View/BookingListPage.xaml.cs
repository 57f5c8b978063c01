/*
 * Shows the bookings for one selected day as groups that open one at a time, above a horizontal
 * strip of day tiles built in code. The selected day lives in _currentDate and is saved to the
 * "SetDate" application property, which the constructor reads back on the next creation. Tapping a
 * tile, or opening the page, pushes the date to the view model and runs its GetData command; the
 * view model sends the resulting groups back through the "UpdateList" message to ReformList.
 * OnAppearing uses the public IsReloadData and IsOnlyRefreshList flags to choose between a full
 * reload, a local re-filter, or nothing. _flagGesture stops a second tap from pushing another page
 * until the page appears again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Booking;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.UI.View;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TaskStatus = BELLERA.BRIRITRO.TaskFlow.Core.Enums.TaskStatus;


namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class BookingListPage : ContentPage
    {
        #region[ Local Variables ]

        /// <summary>
        /// Serves as the BindingContext and is built for HomePage.BOOKINGS. All loading and
        /// filtering goes through its GetData and FilterData commands, and its BookingsList holds
        /// the groups the header taps expand.
        /// </summary>
        readonly BELLERA.BRIRITRO.TaskFlow.UI.ViewModel.TaskflowMainPageViewModel _oModel;
        /// <summary>
        /// _isUpdateCalendar decides whether UpdateLabelCurrentDate also rebuilds the day strip.
        /// _isOnlyRefreshList is read and cleared by OnAppearing.
        /// </summary>
        bool _isUpdateCalendar, _isOnlyRefreshList;
        /// <summary>
        /// The day tile currently styled as selected. GotoCurrentDate scrolls to it, and the tap
        /// handler restores its plain look before selecting another tile.
        /// </summary>
        Xamarin.Forms.RelativeLayout _lastLayout;
        /// <summary>
        /// _lastDateLoaded is the first day not yet in the strip, where the next appended tile
        /// begins. _currentDate is the selected day.
        /// </summary>
        DateTime _lastDateLoaded, _currentDate;
        /// <summary>
        /// Width and minimum width given to every day tile and to its inner frame.
        /// </summary>
        readonly int _dateFrameSize = 50;
        /// <summary>
        /// _flagGesture is cleared when a calendar or list tap pushes a page and set again in
        /// OnAppearing. A second quick tap therefore pushes nothing.
        /// </summary>
        bool _isReloadData = false, _flagGesture = true;
        /// <summary>
        /// When true, the next OnAppearing builds the controls and runs the first load.
        /// </summary>
        bool _firstTimeLoad = true;
        /// <summary>
        /// Index in BookingsList of the group treated as expanded. Refreshes, navigation and day
        /// changes reset it to 0.
        /// </summary>
        int _prevExpIndex = 0;
        IAnalyticsService _analytics;

        #endregion

        #region[ Constructor ]
        /// <summary>
        /// InitializeComponent must run first, because the named controls it creates
        /// (ToolNotification, ToolFilter, listBooking) are used below. The view model must exist
        /// before it becomes the binding context.
        /// </summary>
        public BookingListPage()
        {
            try
            {
                InitializeComponent();
                this.Style = Common.GetNavigationBarStyle();
                _analytics = DependencyService.Get<IAnalyticsService>();
                // Binding context
                HomePage view = HomePage.BOOKINGS;

                _oModel = new ViewModel.TaskflowMainPageViewModel(view);

                BindingContext = _oModel;
                _oModel.View = view;


                try
                {
                    // Reads back the date that UpdateLabelCurrentDate saves. The exact pattern is
                    // tried first. If the string does not match it, the catch falls back to
                    // Convert.ToDateTime with the current culture.
                    _currentDate = DateTime.ParseExact(Convert.ToString(Properties.GetApplicationProperty("SetDate", false)), "dd/MM/yyyy hh:mm tt", null);
                }
                catch (Exception ex)
                {
                    Logger.Log("Error : ", ex);
                    _currentDate = Convert.ToDateTime(Properties.GetApplicationProperty("SetDate", false));
                }
                //Notification
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The icon follows the "HasNotification" flag, which UpdateNotification sets
                    // and Notification_OnClicked clears.
                    ToolNotification.Icon = Convert.ToBoolean(Properties.GetApplicationProperty("HasNotification", false)) ? "icn_topbar_notifications_highlighted.png" : "icn_topbar_notifications.png";




                    // View is set to BOOKINGS a few lines above, so the booking filter branch is
                    // the one normally taken. The task branch matters only if View holds TASKS
                    // when this runs.
                    if (_oModel.View == HomePage.TASKS)
                    {
                        ToolFilter.Icon = (Common.IsTaskFilerApplied(false) ? "icn_topbar_filter_fill.png" : "icn_topbar_filter.png");

                    }
                    else
                    {
                        ToolFilter.Icon = (Common.IsBookingFilerApplied() ? "icn_topbar_filter_fill.png" : "icn_topbar_filter.png");

                    }
                });

                // Pages pushed from here show an empty title next to their back arrow.
                NavigationPage.SetBackButtonTitle(this, string.Empty);

                //
                // Set pull to refresh command -
                //
                listBooking.RefreshCommand = new Command(() =>
                {
                    // Resets the expanded-group index before reloading. IsRefreshing is cleared as
                    // soon as Execute returns, which stops the pull spinner.
                    _prevExpIndex = 0;
                    _oModel.GetData.Execute(null);
                    listBooking.IsRefreshing = false;
                });
            }
            catch (Exception ex)
            {
                var exceptionMessage = ex.Message;

            }
        }

        #endregion

        #region[ Public Properties ]

        public string BookingId { get; set; }

        /// <summary>
        /// The setter only stores the value. Nothing on screen changes until UpdateLabelCurrentDate
        /// or GenerateCalendar runs.
        /// </summary>
        public DateTime CurrentDate
        {
            get => _currentDate;
            set => _currentDate = value;
        }

        /// <summary>
        /// Switched off around the UpdateLabelCurrentDate call in the tile tap handler, so a tap
        /// restyles tiles without rebuilding the strip.
        /// </summary>
        public bool IsUpdateCalendar
        {
            get => _isUpdateCalendar;
            set => _isUpdateCalendar = value;
        }

        public bool IsOnlyRefreshList
        {
            get => _isOnlyRefreshList;
            set => _isOnlyRefreshList = value;
        }
        /// <summary>
        /// Combined with IsOnlyRefreshList in OnAppearing. When both are true, data is reloaded.
        /// When only IsOnlyRefreshList is true, the list is filtered locally. IsReloadData on its
        /// own does nothing and stays set.
        /// </summary>
        public bool IsReloadData { get => _isReloadData; set => _isReloadData = value; }

        #endregion

        #region[ Public Methods ]

        /// <summary>
        /// Builds the header as an optional localized Today prefix, then the two-digit day, the
        /// first three letters of the resource month name and the four-digit year, all uppercased.
        /// The prefix appears only when CurrentDate equals today's date at midnight exactly, so a
        /// value that carries a time part never gets it.
        /// </summary>
        public void UpdateLabelCurrentDate()
        {
            var today = (CurrentDate == DateTime.Now.Date ? AppResource.Today + ", " : string.Empty);

            LabelCurrentDate.Text = today.ToUpper() + CurrentDate.ToString("dd ").ToUpper() +
                                    Common.GetMonthStringFromResource(CurrentDate).Substring(0, 3).ToUpper() +
                                    CurrentDate.ToString(" yyyy").ToUpper();

            // Saves the selection so a newly created page starts on the same day, then hands it to
            // the view model and reloads when the command allows it.
            Properties.SetApplicationProperty("SetDate", CurrentDate, false);
            _oModel.SelectedDate = CurrentDate;
            if (_oModel.GetData.CanExecute(null)) _oModel.GetData.Execute(null);

            // Passing true clears the strip and rebuilds it around CurrentDate. Narrow screens
            // (under 500 wide) get 7 days ahead and wider ones get 30.
            if (IsUpdateCalendar)
            {
                if (stackMain.Width < 500) GenerateCalendar(7, true);
                else GenerateCalendar(30, true);
            }
        }

        #endregion

        #region[ Private Methods ]

        /// <summary>
        /// Waits the given milliseconds and then runs the action on the continuation. A null action
        /// makes this a plain delay.
        /// </summary>
        protected static async Task WaitAndExecute(int milisec, Action actionToExecute)
        {
            await Task.Delay(milisec);
            if (actionToExecute != null)
                actionToExecute();
        }

        /// <summary>
        /// Unsubscribes the two handlers that change list data. The "UpdateNotification"
        /// subscription from OnAppearing is not removed here, so the toolbar icon can still change
        /// while another page is on top.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_CLOSE, "Booking List Page");
            MessagingCenter.Unsubscribe<TaskFastCell, string>(this, "ApplyFilter");
            MessagingCenter.Unsubscribe<ViewModel.TaskflowMainPageViewModel, object>(this, "UpdateList");
        }

        /// <summary>
        /// Every size change, including the first layout and rotation, re-centres the strip on the
        /// selected tile.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            GotoCurrentDate();
        }

        /// <summary>
        /// Subscriptions are made on every appearance and paired with the unsubscribes in
        /// OnDisappearing. Setting _flagGesture back to true re-enables taps that pushed a page.
        /// </summary>
        protected override async void OnAppearing()
        {
            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_OPEN, "Booking List Page");
            MessagingCenter.Subscribe<TaskFastCell, string>(this, "ApplyFilter", ApplyFilterToList);
            MessagingCenter.Subscribe<string, string>(this, "UpdateNotification", UpdateNotification);
            MessagingCenter.Subscribe<ViewModel.TaskflowMainPageViewModel, object>(this, "UpdateList", ReformList);
            _flagGesture = true;
            //
            // Run first time event 
            //
            if (_firstTimeLoad)
            {
                // Builds the header label and a 7-day strip right away, so the page has a calendar
                // before any data arrives.
                LoadControls();
                _firstTimeLoad = false;

                // GetData runs on a thread-pool thread. The strip rebuild and scroll are sent to
                // the main thread because they touch views. An unlaid-out StackLayout reports a
                // width of -1, which counts as narrow and gives 7 days.
                await Task.Run(() =>
                {
                    _oModel.GetData.Execute(null);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (stackMain.Width < 500) GenerateCalendar(7);
                        else GenerateCalendar(30);
                        stackMain.IsVisible = true;

                        GotoCurrentDate();

                    });

                    // When App.EntityId holds an id, the page opens that booking's detail once if
                    // the network is up, or shows a toast if not. It then clears the three App
                    // notification fields so later appearances do not act on them again.
                    if (App.EntityId != null)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (Common.IsNetworkAvailable())
                            {
                                Navigation.PushAsync(new BookingDetailPage(App.EntityId));

                            }
                            else
                            {
                                Common.ShowToast(AppResource.NoInternet, ToastAs.Error);

                            }

                            //Clear intent data
                            App.NotificationType = null;
                            App.SubNotificationType = null;
                            App.EntityId = null;
                        });
                    }


                });

            }
            else
            {
                // Both flags true means the data is reloaded, and both are then cleared so the
                // filter-only branch below is skipped.
                if (IsReloadData && IsOnlyRefreshList)
                {
                    //
                    // Reload Data from API to update any changes in data
                    //
                    await Task.Run(() =>
                    {
                        _oModel.GetData.Execute(null);
                    });

                    IsOnlyRefreshList = false;
                    IsReloadData = false;
                }


                // Only IsOnlyRefreshList set means the data already held is re-filtered without
                // any call to GetData.
                if (IsOnlyRefreshList && !IsReloadData)
                {
                    //
                    // Just filter data.
                    //
                    _oModel.FilterData.Execute(null);
                    IsOnlyRefreshList = false;
                }
            }

            //
            // Default Event call.
            //

            base.OnAppearing();
            // Records a screen view on every appearance, not only the first.
            _analytics.Track(EnumAnalytics.BookingListPage);

            //
            // Update Filter and Notification Image.
            //
            Device.BeginInvokeOnMainThread(() =>
            {

                // Repeats the constructor's icon logic on each appearance, so changes to the
                // notification flag or the filter state since the page was last shown are picked
                // up.
                ToolNotification.Icon = Convert.ToBoolean(Properties.GetApplicationProperty("HasNotification", false)) ? "icn_topbar_notifications_highlighted.png" : "icn_topbar_notifications.png";




                if (_oModel.View == HomePage.TASKS)
                {
                    ToolFilter.Icon = (Common.IsTaskFilerApplied(false) ? "icn_topbar_filter_fill.png" : "icn_topbar_filter.png");

                }
                else
                {
                    ToolFilter.Icon = (Common.IsBookingFilerApplied() ? "icn_topbar_filter_fill.png" : "icn_topbar_filter.png");

                }
            });
        }

        /// <summary>
        /// Returning true consumes the back press, so this page is never popped. The confirm dialog
        /// runs afterwards on the main thread, and a Yes answer ends the Android process.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool answer = await DisplayAlert(AppResource.ExitApp, AppResource.ExitMessage, AppResource.Yes, AppResource.No);

                if (answer)
                {
                    //
                    // Kill Application
                    //
                    Process.KillProcess(Process.MyPid());
                }
            });
            return true;

        }

        void HeaderTapped(object sender, System.EventArgs e)
        {
            // Expects the sender to be a Grid whose first child is the group's LabelExt. The label
            // text is matched against GroupStatus to find which group was tapped.
            var groupLabel = ((sender as Grid).Children[0] as LabelExt);

            if (groupLabel != null)
            {
                // Copies the groups into a List to get FindIndex, which ObservableCollection does
                // not offer.
                var refList = new List<ViewModel.TaskflowMainPageViewModel.GroupListBooking>(_oModel.BookingsList);
                if (refList != null)
                {
                    var index = refList.FindIndex(a => a.GroupStatus.Equals(groupLabel.Text));
                    UpdateList(index);
                }
            }
        }

        /// <summary>
        /// Accordion behaviour keeps one group open at a time. Tapping the header that is already
        /// open changes nothing. With _prevExpIndex at 0, tapping group 2 collapses group 0,
        /// expands group 2, stores 2, and asks the view model to refresh the list.
        /// </summary>
        void UpdateList(int index)
        {
            if (_prevExpIndex == index)
            {
            }
            else
            {
                _oModel.BookingsList[_prevExpIndex].Expanded = false;
                _oModel.BookingsList[index].Expanded = true;
                _prevExpIndex = index;
                _oModel.UpdateBookingList();
            }
        }

        void ApplyFilterToList(TaskFastCell obj, string newStatus)
        {

            // The payload is "taskId|status". For example, "T1|2" gives the id "T1" and the status
            // 2. Any parts after the second are ignored.
            string taskId = newStatus.Split('|')[0].ToString();
            var taskStatus = Convert.ToInt32(newStatus.Split('|')[1]);
            //
            // Update Task Status in List
            //
            var taskToUpdate = _oModel.TaskList.EmployeeTasks.SingleOrDefault(t => t.Id == taskId);

            taskToUpdate.Status = (int)taskStatus;
            Device.BeginInvokeOnMainThread(() => {


                // Re-filtering and hiding the loader run on the main thread because the message
                // may arrive from elsewhere. The toast text depends on whether the new status is
                // Completed.
                _oModel.FilterData.Execute(null);
                Common.DisplayLoader(false);
                if (taskStatus == (int)TaskStatus.Completed)
                    Common.ShowToast(AppResource.TaskMarkAsDoneSuccessfully, ToastAs.Error);
                else

                    Common.ShowToast(AppResource.TaskMarkAsUnDone, ToastAs.Error);
            });


        }

        /// <summary>
        /// Sets the same header text as UpdateLabelCurrentDate but skips saving the date and
        /// loading data. It then makes the header date open CalendarPage and builds an initial
        /// 7-day strip.
        /// </summary>
        private void LoadControls()
        {
            var today = (CurrentDate == DateTime.Now.Date ? AppResource.Today + ", " : string.Empty);

            LabelCurrentDate.Text = today.ToUpper() + CurrentDate.ToString("dd ").ToUpper() +
                                    Common.GetMonthStringFromResource(CurrentDate).Substring(0, 3).ToUpper() +
                                    CurrentDate.ToString(" yyyy").ToUpper();

            var tgr = new TapGestureRecognizer();
            tgr.Tapped += TgrCalendar_Tapped;
            LayCurrentDate.GestureRecognizers.Add(tgr);

            GenerateCalendar(7, true);
        }

        private void TgrCalendar_Tapped(object sender, EventArgs e)
        {
            // The same one-shot guard as the list tap, so a double tap pushes only one
            // CalendarPage.
            if (_flagGesture == false)
                return;
            _flagGesture = false;
            _prevExpIndex = 0;

            Navigation.PushAsync(new CalendarPage(_currentDate));
        }

        /// <summary>
        /// Runs in two modes. In rebuild mode, the strip is cleared and tiles are made from
        /// CurrentDate minus 7 days up to, but not including, CurrentDate plus calCount; calCount 7
        /// gives 14 tiles. In append mode, calCount tiles are added from _lastDateLoaded onward.
        /// Each tile is a RelativeLayout holding the Image at Children[0] and the Frame at
        /// Children[1], with StyleId set to "ddMMyyyy". The tap handler depends on both.
        /// </summary>
        private void GenerateCalendar(int calCount, bool firstTimeLoad = false)
        {
            try
            {
                if (firstTimeLoad)
                {
                    StackCalendar.Children.Clear();
                    for (DateTime date = CurrentDate.AddDays(-7); date < CurrentDate.AddDays(calCount); date = date.AddDays(1))
                    {
                        var lblDay = new LabelExt
                        {
                            Text = Common.GetDayText(date.DayOfWeek),
                            BackgroundColor = Color.Transparent,
                            TextColor = Color.FromHex("#898989"),
                            CustomFont = Fonts.MontserratRegular.ToString(),
                            FontFamily = Fonts.MontserratRegular.ToString(),
                            FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(LabelExt)),
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalOptions = LayoutOptions.CenterAndExpand
                        };
                        var lblDate = new LabelExt
                        {
                            Text = date.Date.ToString("dd"),
                            BackgroundColor = Color.Transparent,
                            TextColor = Color.FromHex("#898989"),
                            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(LabelExt)),
                            CustomFont = Fonts.MontserratLight.ToString(),
                            FontFamily = Fonts.MontserratLight.ToString(),
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            Margin = new Thickness(2, 4, 2, 2)
                        };
                        var imgLineSchedule = new Image
                        {
                            Source = "ic_ellipse_outline.png",
                            IsVisible = false
                        };

                        // Tiles other than the selected one show the ring only on today. The
                        // selected tile always shows its image: an outline in grey if it is today,
                        // or a filled ellipse with white text otherwise.
                        if (date.Date != CurrentDate.Date)
                        {
                            imgLineSchedule.Source = "ic_ellipse_outline.png";
                            lblDate.TextColor = Color.FromHex("#898989");

                            imgLineSchedule.IsVisible = (date.Date == DateTime.Now.Date);
                        }
                        else
                        {
                            imgLineSchedule.Source = CurrentDate.Date == DateTime.Now.Date ? "ic_ellipse_outline.png" : "ic_ellipse.png";
                            lblDate.TextColor = (CurrentDate.Date == DateTime.Now.Date ? Color.FromHex("#898989") : Color.White);

                            imgLineSchedule.IsVisible = true;

                        }

                        var frmDate = new Frame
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
                            StyleId = date.ToString("ddMMyyyy"),

                        };

                        var relLayout = new RelativeLayout { HeightRequest = 60, MinimumHeightRequest = 60, WidthRequest = _dateFrameSize, MinimumWidthRequest = _dateFrameSize, Padding = 0, StyleId = date.ToString("ddMMyyyy") };

                        // The selected tile becomes _lastLayout so it can be scrolled to and later
                        // unstyled. CurrentDate is cut to its date part here.
                        if (date.Date == CurrentDate.Date)
                        {
                            _lastLayout = relLayout;
                            IsUpdateCalendar = false;
                            CurrentDate = date.Date;
                            _oModel.SelectedDate = CurrentDate;
                            IsUpdateCalendar = true;
                        }

                        var tgr = new TapGestureRecognizer();
                        tgr.Tapped += TapGestureRecognizer_Tapped;
                        relLayout.GestureRecognizers.Add(tgr);

                        // The ring image sits 15 units down and covers two thirds of the tile
                        // height behind the frame. Adding it first keeps it at Children[0].
                        relLayout.Children.Add(imgLineSchedule,
                            Constraint.Constant(0),
                            Constraint.Constant(15),
                            Constraint.RelativeToParent(parent =>
                            {
                                return parent.Width;
                            }),
                            Constraint.RelativeToParent(parent =>
                            {
                                return parent.Height / 1.5;
                            }));

                        relLayout.Children.Add(
                            frmDate,
                            Constraint.Constant(0),
                            Constraint.Constant(0),
                            Constraint.RelativeToParent(parent =>
                            {
                                return parent.Width;
                            }),
                            Constraint.RelativeToParent(parent =>
                            {
                                return parent.Height;
                            }));

                        StackCalendar.Children.Add(relLayout);

                        // Further days are appended starting calCount days after the selected day.
                        // For example, a selection of the 10th with calCount 7 gives the 17th.
                        _lastDateLoaded = CurrentDate.AddDays(calCount);

                        // After the last day of a month, a label with the next month's short name
                        // is placed between that tile and the next one.
                        if (Common.IsLastDayOfMonth(date))
                            StackCalendar.Children.Add(GetMonthLbl(date.AddDays(1).ToString("MMM", Common.GetCulturalInfo())));

                    }
                }
                else
                {
                    // Appended tiles carry no selection styling. Only a tile for today shows its
                    // outline ring.
                    for (DateTime date = _lastDateLoaded; date < _lastDateLoaded.AddDays(calCount); date = date.AddDays(1))
                    {
                        var frmDate = new Frame
                        {
                            HeightRequest = 60,
                            BackgroundColor = Color.Transparent,
                            MinimumHeightRequest = 60,
                            WidthRequest = _dateFrameSize,
                            MinimumWidthRequest = _dateFrameSize,
                            Padding = 0,
                            Content = new StackLayout
                            {
                                Children ={
                                    new LabelExt
                                    {
                                        Text = Common.GetDayText(date.DayOfWeek),
                                        BackgroundColor = Color.Transparent,
                                        TextColor = Color.FromHex("#898989"),
                                        CustomFont = Fonts.MontserratRegular.ToString(),
                                        FontFamily = Fonts.MontserratRegular.ToString(),
                                        FontSize = Device.GetNamedSize(NamedSize.Micro,
                                            typeof(LabelExt)),
                                        HorizontalTextAlignment = TextAlignment.Center,
                                        VerticalTextAlignment = TextAlignment.Center,
                                        HorizontalOptions = LayoutOptions.CenterAndExpand
                                    },

                                    new LabelExt
                                    {
                                        Text = date.Date.ToString("dd"),
                                        BackgroundColor = Color.Transparent,
                                        TextColor = Color.FromHex("#898989"),

                                        FontSize = Device.GetNamedSize(NamedSize.Large, typeof(LabelExt)),
                                        CustomFont = Fonts.MontserratLight.ToString(),
                                        FontFamily = Fonts.MontserratLight.ToString(),
                                        HorizontalTextAlignment = TextAlignment.Center,
                                        VerticalTextAlignment = TextAlignment.Center,
                                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                                        Margin = new Thickness(2,4,2,2)
                                    }

                                },
                                Padding = 0
                            },
                            HasShadow = false,
                            StyleId = date.ToString("ddMMyyyy")
                        };

                        var relLayout = new RelativeLayout { HeightRequest = 60, MinimumHeightRequest = 60, WidthRequest = _dateFrameSize, MinimumWidthRequest = _dateFrameSize, Padding = 0, StyleId = date.ToString("ddMMyyyy") };

                        relLayout.Children.Add(new Image { Source = date.Date != DateTime.Now.Date ? "ic_ellipse.png" : "ic_ellipse_outline.png", IsVisible = (date.Date == DateTime.Now.Date) }, Constraint.Constant(0), Constraint.Constant(13), Constraint.RelativeToParent(parent =>
                        {
                            return parent.Width;
                        }), Constraint.RelativeToParent(parent =>
                        {
                            return parent.Height / 1.5;
                        }));

                        relLayout.Children.Add(
                            frmDate,
                            Constraint.Constant(0),
                            Constraint.Constant(0),
                            Constraint.RelativeToParent(parent =>
                            {
                                return parent.Width;
                            }),
                            Constraint.RelativeToParent(parent =>
                            {
                                return parent.Height;
                            }));

                        var tgr = new TapGestureRecognizer();
                        tgr.Tapped += TapGestureRecognizer_Tapped;
                        relLayout.GestureRecognizers.Add(tgr);

                        StackCalendar.Children.Add(relLayout);

                        if (Common.IsLastDayOfMonth(date))
                            StackCalendar.Children.Add(GetMonthLbl(date.AddDays(1).ToString("MMM", Common.GetCulturalInfo())));

                    }

                    // Moves the next start point past the tiles just added. A start of D+7 with
                    // calCount 7 becomes D+14.
                    _lastDateLoaded = _lastDateLoaded.AddDays(calCount);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, and any tiles already added stay in the strip.
                Logger.Log("Exception in LoadControls : " + ex.Message);
            }
        }

        private void ScrollCalendar_Scrolled(object sender, ScrolledEventArgs e)
        {
            ScrollView sv = sender as ScrollView;
            // Appends 7 days once the view is within 50 units of the right end. With a content
            // width of 1000 and a view width of 400, any ScrollX of 550 or more appends. Every
            // scroll event in that band appends again, until the content grows.
            double offset = sv.ContentSize.Width - sv.Width - 50;
            if (offset <= e.ScrollX)
            {
                GenerateCalendar(7);
            }
        }

        void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            // Tapping the tile that is already selected does nothing.
            if (_lastLayout == sender as RelativeLayout) return;
            if (_lastLayout != null)
            {
                // Reads the old tile's date back from its StyleId. Its date label returns to light
                // grey, and its ring stays visible only if that day is today.
                var prevDate = DateTime.ParseExact(((_lastLayout.Children[1] as Frame).StyleId), "ddMMyyyy", CultureInfo.InvariantCulture);

                var prevDayLbl = (LabelExt)((_lastLayout.Children[1] as Frame).Content as StackLayout).Children[1];
                prevDayLbl.TextColor = Color.FromHex("898989"); //UI Revamp screen
                prevDayLbl.BackgroundColor = Color.Transparent;
                prevDayLbl.CustomFont = Fonts.MontserratLight.ToString();
                prevDayLbl.FontFamily = Fonts.MontserratLight.ToString();
                (_lastLayout.Children[0] as Image).IsVisible = (prevDate.Date == DateTime.Now.Date);
            }

            // The group index resets because the new day brings a new list.
            _prevExpIndex = 0;
            var frame = (sender as RelativeLayout).Children[1] as Frame;

            // The calendar update is off during the call, so UpdateLabelCurrentDate saves the date
            // and reloads data without rebuilding the strip and discarding the tile being styled
            // below.
            IsUpdateCalendar = false;
            CurrentDate = DateTime.ParseExact(((frame.StyleId)), "ddMMyyyy",
                CultureInfo.InvariantCulture);
            UpdateLabelCurrentDate();
            IsUpdateCalendar = true;

            // The date label is the second child of the frame's StackLayout. It turns white on a
            // non-today day and stays grey on today.
            var lblDate = (LabelExt)((frame.Content as StackLayout).Children[1]);

            lblDate.TextColor = CurrentDate.Date != DateTime.Now.Date ? Color.FromHex("ffffff") : Color.FromHex("#898989");
            lblDate.CustomFont = Fonts.RobotoMedium.ToString();
            lblDate.FontFamily = Fonts.RobotoMedium.ToString();
            (((sender as RelativeLayout).Children[0]) as Image).IsVisible = true;

            ((Image)((sender as RelativeLayout).Children[0])).Source = CurrentDate.Date != DateTime.Now.Date ? "ic_ellipse.png" : "ic_ellipse_outline.png";

            // Remembers the new tile for the next tap, then logs the day change and centres the
            // strip on it.
            _lastLayout = sender as RelativeLayout;

            _analytics.Track(EnumAnalytics.BookingListPage, "Day redirection", "Homescreen");
            GotoCurrentDate();
        }

        /// <summary>
        /// Receives the new grouped list from the view model's "UpdateList" message and replaces
        /// ItemsSource on the main thread.
        /// </summary>
        void ReformList(ViewModel.TaskflowMainPageViewModel oModel, object bookings)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                listBooking.ItemsSource = (ObservableCollection<ViewModel.TaskflowMainPageViewModel.GroupListBooking>)bookings;
                // UpdateList collapses the group the new list shows expanded.
                _prevExpIndex = Math.Max(0, ((ObservableCollection<ViewModel.TaskflowMainPageViewModel.GroupListBooking>)bookings).ToList().FindIndex(g => g.Expanded));
            });
        }

        /// <summary>
        /// Neither message argument is read. Any message sets the saved notification flag and
        /// highlights the bell.
        /// </summary>
        void UpdateNotification(String oModel, String message)
        {
            if (ToolNotification == null) return;
            try
            {
                Properties.SetApplicationProperty("HasNotification", true, false);

                Device.BeginInvokeOnMainThread(() =>
                {
                    ToolNotification.Icon = "icn_topbar_notifications_highlighted.png";
                });
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("Exception in UpdateNotification::--" + e);
            }

        }

        /// <summary>
        /// The 100 ms wait gives layout time to place the tiles before scrolling. ScrollToAsync is
        /// not awaited, so the catch only sees errors thrown while the scroll starts, and callers
        /// do not wait for the scroll.
        /// </summary>
        private async void GotoCurrentDate()
        {
            await WaitAndExecute(100, () =>
            {
                try
                {
                    ScrollCalendar.ScrollToAsync(_lastLayout,
                        Xamarin.Forms.ScrollToPosition.Center, true);
                }
                catch (Exception ex)
                {
                    //
                    // Issue : Context not able to find point to focus.
                    //
                }
            });

        }

        #endregion
        #region [Events]

        void ListBooking_OnItemTapped(object sender, ItemTappedEventArgs e)
        {

            // When offline, the selection is cleared and a toast is shown. _flagGesture is left
            // unchanged, so the tap can be retried.
            if (!Common.IsNetworkAvailable())
            {
                ((ListView)sender).SelectedItem = null;
                Common.ShowToast(AppResource.NoInternet, ToastAs.Error);

            }
            else
            {
                // The guard is cleared before the null check, so a tap with no item still blocks
                // the next tap until OnAppearing.
                if (_flagGesture == false)
                    return;
                _flagGesture = false;
                if (e.Item == null) return;
                // The tapped item must be a BookingOverview, and its ReservationId opens the
                // detail page.
                Navigation.PushAsync(new BookingDetailPage(((BookingOverview)e.Item).ReservationId));
                ((ListView)sender).SelectedItem = null;
            }
        }
        void MenuItem_OnClicked(object sender, EventArgs e)
        {
            // Opens the filter page for the current view. On return, OnAppearing redraws the
            // filter icon.
            _prevExpIndex = 0;
            Navigation.PushAsync(new BookingFilterPage(_oModel.View));
        }

        void Notification_OnClicked(object sender, EventArgs e)
        {
            // The saved flag and the bell icon are cleared before the notification list opens.
            Properties.SetApplicationProperty("HasNotification", false, false);
            ToolNotification.Icon = "icn_topbar_notifications.png";
            Navigation.PushAsync(new NotificationList());
        }

        void Search_OnClicked(object sender, System.EventArgs e)
        {
            // The search page gets the current view and the grouped bookings already held.
            Navigation.PushAsync(new SearchPage(_oModel.View, _oModel.BookingsList, false));
        }

        private LabelExt GetMonthLbl(string monthName)
        {
            // The month separator placed in the strip after the last day of a month, in sentence
            // case and bold blue.
            var lblMonth = new LabelExt
            {
                Text = monthName.GetSentenceCase(),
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

        private async void OnRefresh_Clicked(object sender, EventArgs e)
        {
            // The toolbar refresh runs GetData on a background thread only when the network is
            // available. Otherwise it just shows a toast.
            if (Common.IsNetworkAvailable())
            {
                await Task.Run(() =>
                {
                    _oModel.GetData.Execute(null);
                });
            }
            else
            {
                Common.ShowToast(AppResource.NoInternet, ToastAs.Error);
            }
        }


        #endregion
    }
}
