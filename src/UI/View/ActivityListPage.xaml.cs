/*
 * Shows a horizontal strip of day cells above a grouped, collapsible list of activities for the
 * selected day, with a header label naming that day. The selected date is read from the "SetDate"
 * application property at construction and written back by UpdateLabelCurrentDate, which also
 * copies it into the view model's SelectedDate before running GetData. The view model publishes
 * the loaded groups through the "UpdateActList" message, and SetActivitiesList binds them to the
 * list view. Each day cell is a RelativeLayout whose Children[0] is the dot image and Children[1]
 * a Frame whose StyleId holds the date as ddMMyyyy; the tap handler, _lastLayout and
 * GotoCurrentDate all rely on that layout. _prevExpIndex is reset to 0 on pull-to-refresh, on each
 * appearance, on a day tap and before the calendar or filter page opens.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Activities;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class ActivityListPage : ContentPage
    {
        #region Public Vars
        /// <summary>
        /// reference of class for get the current data
        /// </summary>
        private readonly TaskflowMainPageViewModel _oModel;

        /// <summary>
        /// Width requested for every day cell in the strip; both the inner Frame and its wrapping
        /// RelativeLayout use it as width and minimum width.
        /// </summary>
        private readonly int _dateFrameSize = 50;

        /// <summary>
        /// flag for calendar date changed
        /// </summary>
        private bool _isUpdateCalendar;

        /// <summary>
        /// flag for identifying control should reload data or no
        /// </summary>
        private bool _isReloadData;

        /// <summary>
        /// flag for identifying control should reload only listview data or no
        /// </summary>
        private bool _isOnlyRefreshList;

        /// <summary>
        /// for keep current selected date, initially current date will be set
        /// </summary>
        private DateTime _currentDate;

        /// <summary>
        /// RelativeLayout of the currently highlighted day cell. It stays null until
        /// GenerateCalendar builds a cell matching CurrentDate, and is replaced on each day tap.
        /// GotoCurrentDate scrolls to it, and TapGestureRecognizer_Tapped restores its look before
        /// highlighting the new cell.
        /// </summary>
        private RelativeLayout _lastLayout;

        /// <summary>
        /// First date not yet present in the strip; the append branch of GenerateCalendar starts
        /// from it and then advances it by the number of days added.
        /// </summary>
        private DateTime _lastDateLoaded;

        /// <summary>
        /// Guards against double navigation: opening the calendar or an activity clears it, so
        /// further taps are ignored until OnAppearing sets it again when the page comes back.
        /// </summary>
        private bool _flagGesture = true;

        /// <summary>
        /// Resolved from DependencyService in the constructor and used to track the page view and
        /// day changes.
        /// </summary>
        private IAnalyticsService _analytics;

        /// <summary>
        /// flag for identifying load the calendar for first time or no
        /// </summary>
        private bool _firstTimeLoad = true;

        /// <summary>
        /// Index in ActivitiesList of the group UpdateList last expanded. After a reset it is 0, so
        /// group 0 is the one collapsed on the next header tap.
        /// </summary>
        private int _prevExpIndex = 0;

        #endregion Public Vars

        #region Constructor
        /// <summary>
        /// Initializes new instance of the <see cref="ActivityListPage"/> class.
        /// </summary>
        public ActivityListPage()
        {
            // Must run first so the named XAML controls used below (toolbar items, list, labels)
            // exist.
            InitializeComponent();
            Style = Common.GetNavigationBarStyle();
            _analytics = DependencyService.Get<IAnalyticsService>();
            var view = HomePage.ACTIVITIES;
            // The view model is built for the ACTIVITIES view and becomes the binding context; its
            // View is then assigned the same value again.
            _oModel = new TaskflowMainPageViewModel(view);
            BindingContext = _oModel;
            _oModel.View = view;

            try
            {
                // The stored date is parsed with the exact pattern dd/MM/yyyy hh:mm tt, a 12-hour
                // clock with AM/PM marker; the null provider means the current culture supplies
                // the AM/PM designators.
                _currentDate =
                    DateTime.ParseExact(Convert.ToString(Properties.GetApplicationProperty("SetDate", false)), "dd/MM/yyyy hh:mm tt",
                        null);
            }
            catch (Exception ex)
            {
                // If the exact pattern does not match, the error is logged and the value is parsed
                // again with Convert.ToDateTime, which accepts any format the current culture
                // understands.
                Logger.Log("Error : ", ex);
                _currentDate = Convert.ToDateTime(Properties.GetApplicationProperty("SetDate", false));
            }
            // Icon changes are posted to the main thread. The notification icon shows its
            // highlighted image while the HasNotification property is true.
            Device.BeginInvokeOnMainThread(() =>
            {
                ActivityToolNotification.Icon = (FileImageSource)ImageSource.FromFile(Convert.ToBoolean(Properties.GetApplicationProperty("HasNotification", false))
                    ? "icn_topbar_notifications_highlighted.png"
                    : "icn_topbar_notifications.png");

                // The filter icon reflects whether a task filter is applied only when the view is
                // TASKS.
                if (_oModel.View == HomePage.TASKS)
                {
                    ActivityToolFilter.Icon = (FileImageSource)ImageSource.FromFile(Common.IsTaskFilerApplied(false)
                    ? "icn_topbar_filter_fill.png"
                    : "icn_topbar_filter.png");
                }
            });

            NavigationPage.SetBackButtonTitle(this, string.Empty);

            // Pull-to-refresh: resets the expanded group index to 0, runs GetData on the calling
            // thread, then stops the refresh spinner.
            listActivity.RefreshCommand = new Command(() =>
            {
                _prevExpIndex = 0;
                _oModel.GetData.Execute(null);
                listActivity.IsRefreshing = false;
            });
        }
        #endregion Constructor
        #region Methods

        public string ActivityId { get; set; }
        /// <summary>
        /// Setting this only stores the date; callers must call UpdateLabelCurrentDate to refresh
        /// the label, persist the date and reload data.
        /// </summary>
        public DateTime CurrentDate
        {
            get
            {
                return _currentDate;
            }
            set
            {
                _currentDate = value;
            }
        }

        /// <summary>
        /// When true, UpdateLabelCurrentDate rebuilds the whole strip around the new date.
        /// GenerateCalendar and the day tap handler set it false while they change the date and
        /// back to true afterwards.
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

        public bool IsReloadData
        {
            get => _isReloadData;
            set => _isReloadData = value;
        }

        /// <summary>
        /// for updating current date label
        /// </summary>
        public void UpdateLabelCurrentDate()
        {
            // The "Today, " prefix appears only when CurrentDate equals today at midnight, so a
            // CurrentDate carrying a time of day never gets it. The label is the two-digit day,
            // the first three letters of the month name from resources and the four-digit year,
            // all upper-cased; Substring(0, 3) needs a month name of at least three characters.
            var dtime = CurrentDate == DateTime.Now.Date ? $"{AppResource.Today}, " : string.Empty;
            LabelCurrentDate.Text = dtime.ToUpper() + CurrentDate.ToString("dd ").ToUpper() + Common.GetMonthStringFromResource(CurrentDate).Substring(0, 3).ToUpper() + CurrentDate.ToString(" yyyy").ToUpper();
            // Persisting the date lets a later instance of this page start from it in its
            // constructor.
            Properties.SetApplicationProperty("SetDate", CurrentDate, false);

            _oModel.SelectedDate = CurrentDate;

            // GetData runs only when the command reports it can execute.
            if (_oModel.GetData.CanExecute(null))
                _oModel.GetData.Execute(null);

            // A rebuild clears the strip and starts seven days before CurrentDate; narrower than
            // 500 units it covers 7 days ahead, otherwise 30.
            if (IsUpdateCalendar)
            {
                if (stackMain.Width < 500)
                    GenerateCalendar(7, true);
                else
                    GenerateCalendar(30, true);
            }
        }

        /// <summary>
        /// Waits the given milliseconds without blocking, then invokes the action; a null action is
        /// skipped.
        /// </summary>
        protected static async Task WaitAndExecute(int milisec, Action actionToExecute)
        {
            await Task.Delay(milisec);
            actionToExecute?.Invoke();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Dropping the UpdateActList subscription here, and adding it again in OnAppearing,
            // limits list rebinding to while the page is visible.
            if (App.EventLogManager.IsStartTracingEvents) App.EventLogManager.AddLog(TracingEvent.SCREEN_CLOSE, "Activity List Page");
            MessagingCenter.Unsubscribe<TaskFastCell, string>(this, "ApplyFilter");
            MessagingCenter.Unsubscribe<TaskflowMainPageViewModel, object>(this, "UpdateActList");
        }

        /// <summary>
        /// Every size change, including rotation, scrolls the strip back to the selected cell.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            GotoCurrentDate();
        }

        /// <summary>
        /// Subscribing to UpdateActList before any GetData call ensures the published list reaches
        /// this page. _flagGesture is re-enabled because returning from a pushed page calls
        /// OnAppearing again.
        /// </summary>
        protected override async void OnAppearing()
        {
            if (App.EventLogManager.IsStartTracingEvents) App.EventLogManager.AddLog(TracingEvent.SCREEN_OPEN, "Activity List Page");
            MessagingCenter.Subscribe<TaskflowMainPageViewModel, object>(this, "UpdateActList", SetActivitiesList);
            MessagingCenter.Subscribe<string, string>(this, "UpdateNotification", UpdateNotification);
            _flagGesture = true;
            if (_firstTimeLoad)
            {
                // On the first appearance LoadControls builds a 14-day strip (7 days before
                // CurrentDate, 7 after), then data loads on a thread-pool thread.
                LoadControls();
                _firstTimeLoad = false;
                await Task.Run(() =>
                {
                    _oModel.GetData.Execute(null);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // firstTimeLoad is false here, so these calls append 7 or 30 more days
                        // after the 14 built by LoadControls rather than rebuilding. The strip is
                        // shown and scrolled to the selected cell only after that.
                        if (stackMain.Width < 500)
                            GenerateCalendar(7, false);
                        else
                            GenerateCalendar(30, false);
                        stackMain.IsVisible = true;
                        GotoCurrentDate();
                    });

                    // When App.EntityId is set, a no-internet toast is shown if offline, and the
                    // notification type, sub-type and entity id are all cleared on the main
                    // thread.
                    if (App.EntityId != null)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (!Common.IsNetworkAvailable())
                            {
                                Common.ShowToast(AppResource.NoInternet, 2);

                            }
                            App.NotificationType = null;
                            App.SubNotificationType = null;
                            App.EntityId = null;

                        });
                    }
                });
            }

            // Runs on every appearance, so the first appearance loads data a second time after the
            // load above; the refresh spinner is stopped on the main thread.
            await Task.Run(() =>
            {
                _prevExpIndex = 0;
                _oModel.GetData.Execute(null);
                Device.BeginInvokeOnMainThread(() => listActivity.IsRefreshing = false);
            });

            // The base call, analytics tracking and icon refresh run only after the awaited loads
            // complete.
            base.OnAppearing();
            _analytics.Track(EnumAnalytics.ActivityListPage);
            Device.BeginInvokeOnMainThread(() =>
            {
                ActivityToolNotification.Icon = (FileImageSource)ImageSource.FromFile(Convert.ToBoolean(Properties.GetApplicationProperty("HasNotification", false))
                    ? "icn_topbar_notifications_highlighted.png"
                    : "icn_topbar_notifications.png");

                if (_oModel.View == HomePage.TASKS)
                {
                    ActivityToolFilter.Icon = (FileImageSource)ImageSource.FromFile(Common.IsTaskFilerApplied(false)
                        ? "icn_topbar_filter_fill.png"
                        : "icn_topbar_filter.png");
                }
            });
        }

        /// <summary>
        /// Returning true keeps the page from being popped. A confirmation alert is shown, and on
        /// Yes the process is killed through the Android API, so this path is Android-specific.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {

                var result = await DisplayAlert(AppResource.ExitApp, AppResource.ExitMessage, AppResource.Yes, AppResource.No);
                if (result)
                {
                    Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                }
            });
            return true;
        }

        private void HeaderTapped(object sender, EventArgs e)
        {
            // The sender is taken to be a Grid whose first child is a LabelExt holding the group
            // title; a different first child yields null and the tap is ignored.
            var groupLabel = (sender as Grid).Children[0] as LabelExt;
            if (groupLabel != null)
            {
                var tempList = new List<TaskflowMainPageViewModel.GroupListActivity>(_oModel.ActivitiesList);
                if (tempList != null)
                {
                    // Finds the first group whose GroupStatus equals the header text and hands its
                    // index to UpdateList.
                    var index = tempList.FindIndex(a => a.GroupStatus.Equals(groupLabel.Text));
                    UpdateList(index);
                }
            }
        }

        private void UpdateList(int index)
        {
            // Tapping the group that is already expanded does nothing. For example, with
            // _prevExpIndex at 2, tapping group 2 returns here, while tapping group 4 collapses 2,
            // expands 4 and stores 4.
            if (_prevExpIndex == index) return;

            // _selectedGroup holds the group of the last opened item, which may still be expanded.
            // It is collapsed once, before the tapped group opens (it may be that same group), and
            // then cleared; a day without that group has nothing to collapse.
            if (!string.IsNullOrEmpty(TaskflowMainPageViewModel._selectedGroup))
            {
                var tempList = new List<TaskflowMainPageViewModel.GroupListActivity>(_oModel.ActivitiesList);
                if (tempList != null)
                {
                    var prevIndex = tempList.FindIndex(a => a.GroupStatus.Equals(TaskflowMainPageViewModel._selectedGroup));
                    if (prevIndex >= 0)
                        _oModel.ActivitiesList[prevIndex].Expanded = false;
                }
                TaskflowMainPageViewModel._selectedGroup = string.Empty;
            }

            // Only one group is kept expanded through this path: the previously expanded one is
            // collapsed before the tapped one opens, and UpdateActivitiesList is then called on
            // the view model with the new Expanded flags in place.
            _oModel.ActivitiesList[_prevExpIndex].Expanded = false;
            _oModel.ActivitiesList[index].Expanded = true;
            _prevExpIndex = index;

            _oModel.UpdateActivitiesList();
        }

        /// <summary>
        /// for loading initial controls
        /// </summary>
        private void LoadControls()
        {
            // Builds the header label in the same format as UpdateLabelCurrentDate, but without
            // persisting the date or loading data.
            var dtime = CurrentDate == DateTime.Now.Date ? $"{AppResource.Today}, " : string.Empty;
            LabelCurrentDate.Text = dtime.ToUpper() + CurrentDate.ToString("dd ").ToUpper() + Common.GetMonthStringFromResource(CurrentDate).Substring(0, 3).ToUpper() + CurrentDate.ToString(" yyyy").ToUpper();
            // Tapping the date header opens the calendar page.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += TgrCalendar_Tapped;
            LayCurrentDate.GestureRecognizers.Add(tapGestureRecognizer);
            // Initial strip: 7 days before CurrentDate through 7 days after, rebuilt from scratch.
            GenerateCalendar(7, true);
        }

        private void TgrCalendar_Tapped(object sender, EventArgs e)
        {
            // Only the first tap counts until OnAppearing sets the flag again.
            if (!_flagGesture) return;
            _flagGesture = false;

            // The expanded group index is reset before leaving, so the list starts from group 0 on
            // return.
            _prevExpIndex = 0;
            Navigation.PushAsync(new CalendarPage(_currentDate));
        }

        /// <summary>
        /// generate calendar
        /// </summary>
        /// <param name="calCount">no of days to be viewed,for larger screens it must be 30 and smaller screen should be 7</param>
        /// <param name="firstTimeLoad">identifying,calendar should be load first time or no</param>
        private void GenerateCalendar(int calCount, bool firstTimeLoad = false)
        {
            try
            {
                if (firstTimeLoad)
                {
                    StackCalendar.Children.Clear();
                    // Covers CurrentDate minus 7 days up to, but not including, CurrentDate plus
                    // calCount, giving 7 + calCount cells: 14 for calCount 7, 37 for calCount 30,
                    // plus any month labels inserted.
                    for (var date = CurrentDate.AddDays(-7); date < CurrentDate.AddDays(calCount); date = date.AddDays(1))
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
                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(LabelExt)),
                            CustomFont = Fonts.MontserratLight.ToString(),
                            FontFamily = Fonts.MontserratLight.ToString(),
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            Margin = new Thickness(2, 4, 2, 2)
                        };
                        // The dot starts hidden; the branches below decide its image and
                        // visibility.
                        var dot = new Image { Source = "ic_ellipse_outline.png", IsVisible = false };

                        // A cell other than the selected one has a grey date, and its outlined dot
                        // is visible only when that cell is today.
                        if (date.Date != CurrentDate.Date)
                        {
                            dot.Source = "ic_ellipse_outline.png";
                            lblDate.TextColor = Color.FromHex("#898989");
                            dot.IsVisible = date.Date == DateTime.Now.Date;
                        }
                        else
                        {
                            // The selected cell always shows its dot: outlined with a grey date
                            // when it is today, filled with a white date otherwise.
                            dot.Source = CurrentDate.Date == DateTime.Now.Date ? "ic_ellipse_outline.png" : "ic_ellipse.png";
                            lblDate.TextColor = CurrentDate.Date == DateTime.Now.Date ? Color.FromHex("#898989") : Color.White;
                            dot.IsVisible = true;
                        }

                        // The Frame stacks the day name over the day number; its StyleId holds the
                        // date as ddMMyyyy, which the tap handler parses back.
                        var firstframe = new Frame
                        {
                            HeightRequest = 60,
                            BackgroundColor = Color.Transparent,
                            MinimumHeightRequest = 60,
                            WidthRequest = _dateFrameSize,
                            MinimumWidthRequest = _dateFrameSize,
                            Padding = 0,
                            Content = new StackLayout
                            {
                                Children =
                                {
                                    lblDay,
                                    lblDate
                                },
                                Padding = 0
                            },
                            HasShadow = false,
                            StyleId = date.ToString("ddMMyyyy")
                        };

                        // This RelativeLayout is the tappable cell added to the strip; it carries
                        // the same ddMMyyyy StyleId.
                        var secondframe = new RelativeLayout
                        {
                            HeightRequest = 60,
                            MinimumHeightRequest = 60,
                            WidthRequest = _dateFrameSize,
                            MinimumWidthRequest = _dateFrameSize,
                            Padding = 0,
                            StyleId = date.ToString("ddMMyyyy")
                        };

                        // The selected cell becomes _lastLayout, and CurrentDate is replaced by
                        // its midnight value, dropping any time of day. IsUpdateCalendar ends true
                        // after this.
                        if (date.Date == CurrentDate.Date)
                        {
                            _lastLayout = secondframe;
                            IsUpdateCalendar = false;
                            CurrentDate = date.Date;
                            _oModel.SelectedDate = CurrentDate;
                            IsUpdateCalendar = true;
                        }
                        var tapGestureRecognizer = new TapGestureRecognizer();
                        tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
                        secondframe.GestureRecognizers.Add(tapGestureRecognizer);
                        // The dot is added first and the Frame second, so Children[0] is the Image
                        // and Children[1] the Frame; TapGestureRecognizer_Tapped depends on this
                        // order. The dot sits 15 units down and two-thirds of the cell height
                        // tall, beneath the Frame.
                        secondframe.Children.Add(dot,
                            Constraint.Constant(0),
                            Constraint.Constant(15),
                            Constraint.RelativeToParent((parent) =>
                            {
                                return parent.Width;
                            }),
                            Constraint.RelativeToParent((parent) =>
                            {
                                return parent.Height / 1.5;
                            })
                            );

                        secondframe.Children.Add(firstframe,
                            Constraint.Constant(0),
                            Constraint.Constant(0),
                            Constraint.RelativeToParent((parent) =>
                            {
                                return parent.Width;
                            }),
                            Constraint.RelativeToParent((parent) =>
                            {
                                return parent.Height;
                            })
                            );

                        StackCalendar.Children.Add(secondframe);

                        // This marks the first date that is not yet in the strip, CurrentDate +
                        // calCount, so later appends start right after the first build.
                        _lastDateLoaded = CurrentDate.AddDays(calCount);

                        // After the last day of a month, a label with the next month's abbreviated
                        // name is inserted, so not every child of StackCalendar is a day cell.
                        if (!Common.IsLastDayOfMonth(date)) continue;

                        StackCalendar.Children.Add(GetMonthLbl(date.AddDays(1).ToString("MMM", Common.GetCulturalInfo())));
                    }
                }
                else
                {
                    // Append branch: adds calCount cells starting at _lastDateLoaded. None is
                    // marked as selected; only a cell for today shows its dot, outlined.
                    for (var date = _lastDateLoaded; date < _lastDateLoaded.AddDays(calCount); date = date.AddDays(1))
                    {
                        var firstframe = new Frame
                        {
                            HeightRequest = 60,
                            BackgroundColor = Color.Transparent,
                            MinimumHeightRequest = 60,
                            WidthRequest = _dateFrameSize,
                            MinimumWidthRequest = _dateFrameSize,
                            Padding = 0,
                            Content = new StackLayout
                            {
                                Children =
                                {
                                    new LabelExt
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
                                    },
                                    new LabelExt
                                    {
                                        Text = date.Date.ToString("dd"),
                                        BackgroundColor = Color.Transparent,
                                        TextColor = Color.FromHex("#898989"),
                                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(LabelExt)),
                                        CustomFont = Fonts.MontserratLight.ToString(),
                                        FontFamily = Fonts.MontserratLight.ToString(),
                                        HorizontalTextAlignment = TextAlignment.Center,
                                        VerticalTextAlignment = TextAlignment.Center,
                                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                                        Margin = new Thickness(2, 4, 2, 2)
                                    }
                                },
                                Padding = 0
                            },
                            HasShadow = false,
                            StyleId = date.ToString("ddMMyyyy")
                        };

                        var secondframe = new RelativeLayout
                        {
                            HeightRequest = 60,
                            MinimumHeightRequest = 60,
                            WidthRequest = _dateFrameSize,
                            MinimumWidthRequest = _dateFrameSize,
                            Padding = 0,
                            StyleId = date.ToString("ddMMyyyy")
                        };

                        // Dot first and Frame second, keeping the Children[0]/Children[1] layout
                        // the tap handler expects; here the dot is placed 13 units down.
                        secondframe.Children.Add(new Image { Source = date.Date != DateTime.Now.Date ? "ic_ellipse.png" : "ic_ellipse_outline.png", IsVisible = date.Date == DateTime.Now.Date },
                                                 Constraint.Constant(0),
                                                 Constraint.Constant(13),
                                                 Constraint.RelativeToParent((parent) =>
                                                { return parent.Width; }),
                                                Constraint.RelativeToParent((parent) =>
                                                { return parent.Height / 1.5; })
                                     );
                        secondframe.Children.Add(firstframe,
                                                 Constraint.Constant(0),
                                                Constraint.Constant(0),
                                                Constraint.RelativeToParent((parent) =>
                                                { return parent.Width; }),
                                                Constraint.RelativeToParent((parent) =>
                                                { return parent.Height; })
                                                );

                        var tapGestureRecognizer = new TapGestureRecognizer();
                        tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
                        secondframe.GestureRecognizers.Add(tapGestureRecognizer);

                        StackCalendar.Children.Add(secondframe);

                        if (!Common.IsLastDayOfMonth(date)) continue;

                        StackCalendar.Children.Add(GetMonthLbl(date.AddDays(1).ToString("MMM", Common.GetCulturalInfo())));
                    }
                    // Advances the marker so the next append continues from the following day.
                    _lastDateLoaded = _lastDateLoaded.AddDays(calCount);
                }
            }
            catch (Exception ex)
            {
                // Any error while building cells is logged with its message only, leaving the
                // strip partly built.
                Logger.Log("Exception in LoadControls : " + ex.Message, null);
            }
        }

        /// <summary>
        /// for loading it two weeks dates on scrolled to end
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollCalendar_Scrolled(object sender, ScrolledEventArgs e)
        {
            // Appends 7 more days when the scroll position comes within 50 units of the right end.
            // For example, with content 1400 wide and a 400-wide viewport, diff is 950, so any
            // ScrollX of 950 or more triggers an append.
            var scrollView = sender as ScrollView;
            var x = scrollView.ContentSize.Width;
            var diff = x - scrollView.Width - 50;
            if (diff <= e.ScrollX)
            {
                GenerateCalendar(7);
            }
        }

        /// <summary>
        /// called when tapped on each date
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Tapping the already selected cell does nothing.
            if (_lastLayout == sender as RelativeLayout) return;

            if (_lastLayout != null)
            {
                // The previous cell is restored: its date is read back from the Frame's StyleId,
                // its day number returns to grey light text, and its dot stays visible only if
                // that cell is today.
                var lastdate = DateTime.ParseExact((_lastLayout.Children[1] as Frame).StyleId, "ddMMyyyy", CultureInfo.InvariantCulture);
                var lastLable = ((_lastLayout.Children[1] as Frame).Content as StackLayout).Children[1] as LabelExt;
                lastLable.TextColor = Color.FromHex("898989");
                lastLable.BackgroundColor = Color.Transparent;
                lastLable.CustomFont = Fonts.MontserratLight.ToString();
                lastLable.FontFamily = Fonts.MontserratLight.ToString();
                (_lastLayout.Children[0] as Image).IsVisible = lastdate.Date == DateTime.Now.Date;
            }

            // A different day means a different list, so the expanded group index starts again at
            // 0.
            _prevExpIndex = 0;

            var stackLayout = (sender as RelativeLayout).Children[1] as Frame;
            // With IsUpdateCalendar false, UpdateLabelCurrentDate persists the date and reloads
            // data but does not rebuild the strip, so the tapped cell object stays in place and
            // can be kept as _lastLayout.
            IsUpdateCalendar = false;
            CurrentDate = DateTime.ParseExact(stackLayout.StyleId, "ddMMyyyy", CultureInfo.InvariantCulture);
            UpdateLabelCurrentDate();
            IsUpdateCalendar = true;
            var lblDate = ((stackLayout.Content as StackLayout).Children[1]) as LabelExt;
            // Highlight for the new cell: white medium-weight text with a filled dot, or grey text
            // with an outlined dot when the day is today.
            lblDate.TextColor = CurrentDate.Date != DateTime.Now.Date ? Color.FromHex("ffffff") : Color.FromHex("#898989");
            lblDate.CustomFont = Fonts.RobotoMedium.ToString();
            lblDate.FontFamily = Fonts.RobotoMedium.ToString();
            ((Image)(sender as RelativeLayout).Children[0]).IsVisible = true;
            ((Image)(sender as RelativeLayout).Children[0]).Source = CurrentDate.Date != DateTime.Now.Date ? "ic_ellipse.png" : "ic_ellipse_outline.png";
            _lastLayout = sender as RelativeLayout;

            // Records the day change for analytics, then centres the strip on the new selection.
            _analytics.Track(EnumAnalytics.ActivityListPage, "Day redirection", "Homescreen");
            GotoCurrentDate();
        }

        /// <summary>
        /// Binding Data
        /// </summary>
        /// <param name="oModel"></param>
        /// <param name="activitys"></param>
        private void SetActivitiesList(TaskflowMainPageViewModel oModel, object activitys)
        {
            // Handler for the UpdateActList message. The payload is cast to an
            // ObservableCollection of groups, and the list is assigned on the main thread because
            // GetData is also run from thread-pool threads.
            Device.BeginInvokeOnMainThread(() =>
            {
                listActivity.ItemsSource = (ObservableCollection<TaskflowMainPageViewModel.GroupListActivity>)activitys;
            });
        }

        /// <summary>
        /// Update Notification
        /// </summary>
        /// <param name="oModel"></param>
        /// <param name="message"></param>
        private void UpdateNotification(string oModel, string message)
        {
            // Sets HasNotification so later appearances keep the highlighted icon, then switches
            // the icon on the main thread; exceptions are only written to the console.
            if (ActivityToolNotification == null) return;

            try
            {
                Properties.SetApplicationProperty("HasNotification", true, false);
                Device.BeginInvokeOnMainThread(() =>
                {
                    ActivityToolNotification.Icon = (FileImageSource)ImageSource.FromFile("icn_topbar_notifications_highlighted.png");
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception in UpdateNotification::--" + ex);
            }
        }

        /// <summary>
        /// for updating calendar to curent date
        /// </summary>
        private async void GotoCurrentDate()
        {
            // Called from OnSizeAllocated, after the first build and after each day tap. After a
            // 100 ms delay it starts an animated scroll that centres _lastLayout; the returned
            // task is not awaited.
            await WaitAndExecute(100, () =>
            {
                try
                {
                    ScrollCalendar.ScrollToAsync(_lastLayout,
                        ScrollToPosition.Center, true);
                }
                catch (Exception)
                {
                    // ignored
                }
            });
        }

        private void ListActivity_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Offline, the selection is cleared and a toast is shown without navigating.
            if (!Common.IsNetworkAvailable())
            {
                (sender as ListView).SelectedItem = null;
                Common.ShowToast(AppResource.NoInternet, 2);
            }
            else
            {
                if (!_flagGesture) return;
                _flagGesture = false;

                if (e.Item == null)
                    return;
                // The tapped item's group title is stored in _selectedGroup so UpdateList can
                // collapse that group later.
                var oItem = (TaskflowMainPageViewModel.GroupListActivity)e.Group;
                TaskflowMainPageViewModel._selectedGroup = oItem.GroupStatus;

                // The item is passed as ActivityDetail; the selection is cleared after the push so
                // the same row can be tapped again.
                Navigation.PushAsync(new ActivityDetailPage(e.Item as ActivityDetail));
                (sender as ListView).SelectedItem = null;
            }
        }

        private void MenuItem_OnClicked(object sender, EventArgs e)
        {
            // The expanded group index is reset before opening the filter page for the current
            // view.
            _prevExpIndex = 0;

            Navigation.PushAsync(new ActivityFilterPage(_oModel.View));
        }

        private void Notification_OnClicked(object sender, EventArgs e)
        {
            // Opening the list clears HasNotification and restores the plain icon before
            // navigating.
            Properties.SetApplicationProperty("HasNotification", false, false);
            ActivityToolNotification.Icon = (FileImageSource)ImageSource.FromFile("icn_topbar_notifications.png");
            Navigation.PushAsync(new NotificationList());
        }

        private void Search_OnClicked(object sender, EventArgs e)
        {
            // The search page receives the current view and the list currently loaded in the view
            // model.
            Navigation.PushAsync(new SearchPage(_oModel.View, _oModel.ActivitiesList, false));
        }

        /// <summary>
        /// for creating month lable on calendar
        /// </summary>
        /// <param name="monthName"></param>
        /// <returns></returns>
        private LabelExt GetMonthLbl(string monthName)
        {
            // Builds the month label placed between the last day of one month and the first day of
            // the next, in sentence case.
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

        private async void OnRefresh_Clicked(object sender, EventArgs e)
        {
            // Reloads on a thread-pool thread only when the network is available, otherwise shows
            // a toast; unlike pull-to-refresh it leaves _prevExpIndex unchanged.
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
        #endregion Methods
    }
}
