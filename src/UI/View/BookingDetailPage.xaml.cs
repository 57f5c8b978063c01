/*
 * Shows one booking's details and rebuilds the comment, task-link, rental-link, sale-article and
 * rental-article lists from the view model whenever it posts MessagingCenter messages. The
 * constructor subscribes to four messages: "Done" rebuilds comments and links, "BookingData"
 * builds sale articles and then rental articles, "Error" shows a dialog that closes the page, and
 * "UpdatedParticipant" closes the participant editor. OnDisappearing removes the subscriptions and
 * lowers _subscriptionCount. OnAppearing subscribes again and reloads only when that count is
 * nonzero, which the task, rental and comment-edit handlers arrange by raising it before they push
 * a page. _flagGesture blocks further navigation taps until the page appears again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Booking;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingComment;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;
using XLabs.Forms.Controls;
using Xamarin.Forms;
using Image = Xamarin.Forms.Image;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
    using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingDetails;

    /// <summary>
    /// This page is used for Display the Booking details.
    /// </summary>
    public partial class BookingDetailPage : ContentPage
    {

        #region Properties
        /// <summary>
        /// This boolean is used for Is the Article data is loaded or not
        /// </summary>
        private bool _isArticleDataLoaded;

        /// <summary>
        /// This bool is used for prevent back navigation.
        /// </summary>
        bool _flagGesture = true;

        /// <summary>
        /// The o model
        /// </summary>
        private readonly BookingDetailPageViewModel _oModel;

        /// <summary>
        /// The analytics service
        /// </summary>
        private IAnalyticsService _analytics;

        /// <summary>
        /// The is sale article expanded
        /// </summary>
        private bool _isSaleExpanded = true;

        /// <summary>
        /// The is renal article expanded
        /// </summary>
        private bool _isRenalArticleExpanded = true;

        /// <summary>
        /// The is task expanded
        /// </summary>
        private bool _isTaskExpanded = true;

        /// <summary>
        /// The is renal expanded
        /// </summary>
        private bool _isRenalExpanded = true;

        /// <summary>
        /// The subscription count
        /// </summary>
        private int _subscriptionCount;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="BookingDetailPage"/> class.
        /// </summary>
        /// <param name="bookingId">The booking identifier.</param>
        public BookingDetailPage(string bookingId)
        {
            BookingDetailPageViewModel.SetBookingID(bookingId);
            _analytics = DependencyService.Get<IAnalyticsService>(DependencyFetchTarget.GlobalInstance);


            // These four subscriptions are removed in OnDisappearing and added again by
            // OnAppearing when the page returns from a page it opened.
            MessagingCenter.Subscribe<BookingDetailPageViewModel, string>(this, "Done", AddComments);
            // Each handler receives the sending view model and a payload, but the handlers read
            // their data from _oModel rather than from the sender.
            MessagingCenter.Subscribe<BookingDetailPageViewModel, string>(this, "Error", OnErrorInLoadingData);
            MessagingCenter.Subscribe<BookingDetailPageViewModel, string>(this, "BookingData", AddSalesArticles);
            MessagingCenter.Subscribe<BookingDetailPageViewModel, bool>(this, "UpdatedParticipant", UpdateParticpant);

            // Must run before the gesture wiring below, because the named header, list and
            // toggle-image elements it uses are created here.
            InitializeComponent();

            // show the ActivityIndicator until the view is not appered
            Common.DisplayLoader(true);

            #region Expand Collapse Layout
            // One recognizer serves both article headers; ToggleSalesArticlesvisibility tells them
            // apart by the tapped Grid's StyleId, and any header other than "ToggleSaleArticle"
            // toggles the rental article list.
            TapGestureRecognizer tempTapGestureRecognizer = new TapGestureRecognizer();
            tempTapGestureRecognizer.Tapped += ToggleSalesArticlesvisibility;
            SaleArticleHeader.GestureRecognizers.Add(tempTapGestureRecognizer);
            RentalArticleHeader.GestureRecognizers.Add(tempTapGestureRecognizer);

            // Shared by the task and rental link headers; ToggleLinkVisibility acts only on the
            // StyleIds "ToggleTasks" and "ToggleRental" and ignores any other sender.
            TapGestureRecognizer tabGestureRecognizerNew = new TapGestureRecognizer();
            tabGestureRecognizerNew.Tapped += ToggleLinkVisibility;
            TaskHeader.GestureRecognizers.Add(tabGestureRecognizerNew);
            RentalHeader.GestureRecognizers.Add(tabGestureRecognizerNew);
            #endregion

            // The cast throws if InitializeComponent left a binding context of another type;
            // assigning it back changes nothing but keeps the field and the binding context the
            // same object.
            _oModel = (BookingDetailPageViewModel)BindingContext;
            BindingContext = _oModel;
        }
        #endregion

        #region Methods
        /// <summary>
        /// When user navigate to the BookingDetailPage
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Tracked on every appearance, including returns from pages this page opened.
            _analytics.Track(EnumAnalytics.BookingDetailPage);

            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_OPEN, "BookingDetailPage");
            // Re-enables the navigation taps that TgrTask_Tapped, TgrRental_Tapped and
            // EditComment_Tapped blocked before pushing a page.
            _flagGesture = true;
            // Worked trace: the first appearance finds 0 and raises it to 1, and OnDisappearing
            // lowers it back to 0 when a page is pushed. A tap on a task link raises it to 2
            // before pushing, so OnDisappearing leaves 1, and on return this branch resubscribes
            // and reloads with the count still at 1.
            if (_subscriptionCount == 0)
                _subscriptionCount++;
            else
            {
                // The lambdas forward to the same handlers that the constructor registers as
                // method groups.
                MessagingCenter.Subscribe<BookingDetailPageViewModel, string>(this, "Done",
                    (sender, newMessage) => AddComments(sender, newMessage));
                MessagingCenter.Subscribe<BookingDetailPageViewModel, string>(this, "BookingData",
                    (sender, newMessage) => AddSalesArticles(sender, newMessage));
                MessagingCenter.Subscribe<BookingDetailPageViewModel, string>(this, "Error", OnErrorInLoadingData);
                MessagingCenter.Subscribe<BookingDetailPageViewModel, bool>(this, "UpdatedParticipant", UpdateParticpant);
                // Runs the view model's booking-details command again after the subscriptions are
                // back in place, so that any messages the reload sends reach this page.
                _oModel.BookingDetails.Execute(null);
            }
        }

        /// <summary>
        /// When user navigating from the BookingDetailPage
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_CLOSE, "BookingDetailPage");
            // All four subscriptions are removed on every disappearance, including when a detail
            // page is pushed on top, so no handler runs while another page is showing.
            MessagingCenter.Unsubscribe<BookingDetailPageViewModel, string>(this, "Done");
            MessagingCenter.Unsubscribe<BookingDetailPageViewModel, string>(this, "BookingData");
            MessagingCenter.Unsubscribe<BookingDetailPageViewModel, string>(this, "Error");
            MessagingCenter.Unsubscribe<BookingDetailPageViewModel, bool>(this, "UpdatedParticipant");
            // Paired with the increment in OnAppearing or in a navigation handler; the value at
            // the next OnAppearing decides whether the page resubscribes.
            _subscriptionCount--;
        }

        /// <summary>
        /// Add Comments
        /// </summary>
        /// <param name="bookingDetailPageViewModel"></param>
        /// <param name="newMessage"></param>
        private void AddComments(BookingDetailPageViewModel bookingDetailPageViewModel, string newMessage)
        {
            // The loader is hidden again at the end of the method, after the try block; the UI
            // changes queued on the main thread may run after that.
            Common.DisplayLoader(true);
            try
            {
                // The three lists are built here and added to the layout in a single main-thread
                // pass below, which first clears the old entries.
                List<Grid> listComment = new List<Grid>();
                List<Label> listTasks = new List<Label>();
                List<Label> listRentals = new List<Label>();
                if (_oModel.BookingDetail != null && _oModel.BookingDetail.CommentList != null &&
                    _oModel.BookingDetail.CommentList.Any())
                {
                    bool isLast = false;
                    Console.WriteLine("Total comments:" + _oModel.BookingDetail.CommentList.Count);
                    // Newest first by DateToCompare. With three comments, count reaches 2 on the
                    // third, which equals Count() - 1, so only that one gets isLast and a
                    // transparent divider.
                    IOrderedEnumerable<BookingCommentDetail> oBookingCommentDetails = _oModel.BookingDetail.CommentList.OrderByDescending(p => p.DateToCompare);
                    int count = 0;
                    foreach (var oBookingCommentDetail in oBookingCommentDetails)
                    {
                        // Count() enumerates the ordered sequence again on every pass of the loop.
                        if (count == oBookingCommentDetails.Count() - 1)
                            isLast = true;
                        // GetCommentLayout can download the author's photo synchronously, so each
                        // comment with an EmployeeId adds a network request here.
                        listComment.Add(GetCommentLayout(oBookingCommentDetail, isLast));
                        count += 1;
                    }
                }
                if (_oModel.BookingDetail?.EmployeeTasks != null && _oModel.BookingDetail.EmployeeTasks.Any())
                {
                    // One recognizer serves every task label. The label's StyleId carries the task
                    // Id, which TgrTask_Tapped passes to TaskDetailPage.
                    TapGestureRecognizer tabGestureRecognizer = new TapGestureRecognizer();
                    tabGestureRecognizer.Tapped += TgrTask_Tapped;
                    // Each employee task becomes a blue link label showing its work type name.
                    foreach (var lblnew in _oModel.BookingDetail.EmployeeTasks.Select(taskDetail => new LabelExt
                    {
                        CustomFont = Fonts.RobotoLight.ToString(),
                        FontFamily = Fonts.RobotoLight.ToString(),
                        FontSize = 16,
                        Text = taskDetail.WorkType.Name,
                        TextColor = Color.FromHex("#1795D7"),
                        StyleId = taskDetail.Id
                    }))
                    {
                        lblnew.GestureRecognizers.Add(tabGestureRecognizer);
                        listTasks.Add(lblnew);
                    }
                }
                if (_oModel.BookingDetail?.RentalDetails != null && _oModel.BookingDetail.RentalDetails.Any())
                {
                    // Same pattern for rentals: the label shows RentalNo and its StyleId carries
                    // the rental Id that TgrRental_Tapped opens.
                    TapGestureRecognizer tabGestureRecognizer = new TapGestureRecognizer();
                    tabGestureRecognizer.Tapped += TgrRental_Tapped;
                    foreach (var lblnew in _oModel.BookingDetail.RentalDetails.Select(rentalDetails =>
                        new LabelExt
                        {
                            CustomFont = Fonts.RobotoLight.ToString(),
                            FontFamily = Fonts.RobotoLight.ToString(),
                            FontSize = 16,
                            Text = rentalDetails.RentalNo,
                            TextColor = Color.FromHex("#1795D7"),
                            StyleId = rentalDetails.Id
                        }))
                    {
                        lblnew.GestureRecognizers.Add(tabGestureRecognizer);
                        listRentals.Add(lblnew);
                    }
                }

                // Changes to the visual tree are queued to the main thread; the lists built above
                // are captured by the closure.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (stackCommentList.Children.Count > 0)
                    {
                        // The list always holds its header, so this also runs for a booking
                        // without a comment list, which counts as no comments.
                        stackCommentTitleBooking.Text = AppResource.Comments + " (" +
                                                        (_oModel.BookingDetail?.CommentList?.Count ?? 0) + ")";
                        // Child 0 is the comments header, so it is kept and every previously added
                        // comment grid is removed.
                        Xamarin.Forms.View templblComments = stackCommentList.Children[0];
                        stackCommentList.Children.Clear();
                        stackCommentList.Children.Add(templblComments);
                    }

                    // Clearing only happens when links already exist. The expanded state and the
                    // toggle image are reset too, so a section the user collapsed opens again when
                    // it is refilled.
                    if (stackTasks.Children.Count > 0)
                    {
                        stackTasks.Children.Clear();
                        _isTaskExpanded = true;
                        ImgTaskToggle.RotateTo(0, 300);
                        stackTasks.IsVisible = true;
                    }

                    if (stackRental.Children.Count > 0)
                    {
                        stackRental.Children.Clear();
                        _isRenalExpanded = true;
                        ImgRentalToggle.RotateTo(0, 300);
                        stackRental.IsVisible = true;
                    }

                    // Appends in the order the lists were built: comments newest first, then tasks
                    // and rentals in model order.
                    listComment.ForEach(c => stackCommentList.Children.Add(c));
                    listTasks.ForEach((Label t) => stackTasks.Children.Add(t));
                    listRentals.ForEach((Label t) => stackRental.Children.Add(t));

                    // With an empty or blank message the lists are only redrawn. Otherwise the
                    // view also scrolls to the comments and updates the root booking list.
                    if (!string.IsNullOrWhiteSpace(newMessage))
                    {
                        scrollMain.ScrollToAsync(0, stackCommentList.Y, true);
                        // The root of the navigation stack is assumed to be the booking list; the
                        // as-casts make this a no-op when it is another page or its context is
                        // another view model.
                        BookingListPage bookingListPage = Navigation.NavigationStack[0] as BookingListPage;
                        TaskflowMainPageViewModel oViewModel = bookingListPage?.BindingContext as TaskflowMainPageViewModel;
                        // GetType() is compared exactly, so a BookingList of a type derived from
                        // BookingOverviewResponse does not match.
                        if (oViewModel != null && oViewModel.BookingList != null && oViewModel.BookingList.GetType() == typeof(BookingOverviewResponse))
                        {
                            BookingOverviewResponse listResult = oViewModel.BookingList as BookingOverviewResponse;
                            // SingleOrDefault returns null when no reservation has this booking's
                            // Id and throws when more than one does.
                            BookingOverview oResult =
                            listResult?.Reservations.SingleOrDefault(t => t.ReservationId == _oModel.BookingDetail.Id);
                            if (oResult != null)
                                oResult.HasAttachments = true;
                            // Set whenever the list is a BookingOverviewResponse, even if the
                            // reservation was not found.
                            bookingListPage.IsOnlyRefreshList = true;
                        }
                    }
                });
            }
            catch (Exception exception)
            {
                // Catches failures while building the lists; the queued main-thread work runs
                // later, outside this try block.
                Logger.Log("Error in AddComments : ", exception);
            }
            Common.DisplayLoader(false);
        }

        /// <summary>
        /// Update Participant
        /// </summary>
        /// <param name="bookingDetailPageViewModel"></param>
        /// <param name="newMessage"></param>
        private void UpdateParticpant(BookingDetailPageViewModel bookingDetailPageViewModel, bool newMessage)
        {
            // The bool payload is not read. The read-only count takes the text that was typed into
            // the entry.
            LayoutEditableParticipantCount.IsVisible = false;
            LayoutParticipantCount.IsVisible = true;
            labelParticipantCount.Text = entryParticipantCount.Text;
        }

        /// <summary>
        /// Edit Participant Tapped
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditParticipant_Tapped(object sender, EventArgs e)
        {
            // Opposite of UpdateParticpant: shows the editor and hides the read-only count.
            LayoutEditableParticipantCount.IsVisible = true;
            LayoutParticipantCount.IsVisible = false;
        }

        /// <summary>
        /// In EditParticipantUpdated_Tapped
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditParticipantUpdated_Tapped(object sender, EventArgs e)
        {
            // Without a network the edit is not sent and the editor stays open; the toast uses
            // duration argument 2.
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            var companyCount = entryParticipantCount.Text;
            // Blank or non-numeric text does nothing and leaves the editor open. int.TryParse
            // accepts surrounding spaces, so " 12 " sends 12 to UpdateParticipantCommand.
            if (!string.IsNullOrEmpty(companyCount?.Trim()) && int.TryParse(companyCount, out int participantCount))
            {
                _oModel.UpdateParticipantCommand.Execute(participantCount);
            }
        }

        /// <summary>
        /// When tap on TGR_Tapped
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TgrTask_Tapped(object sender, EventArgs e)
        {
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            // A false flag means a navigation already started from this page; taps stay ignored
            // until OnAppearing sets the flag again.
            if (!_flagGesture)
            {
                return;
            }
            _flagGesture = false;
            // Only the link labels built in AddComments carry the task Id in their StyleId.
            LabelExt lbltemp = sender as LabelExt;
            if (lbltemp != null)
            {
                Navigation.PushAsync(new TaskDetailPage(lbltemp.StyleId));
                // As for an edited comment, the page subscribes and reloads again on return.
                _subscriptionCount++;
                _analytics.Track(EnumAnalytics.BookingDetailPage, "Linking redirection", "Booking to Task");
            }
        }

        /// <summary>
        /// TGRs the rental tapped.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void TgrRental_Tapped(object sender, EventArgs e)
        {
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            // Same guard as for task links, because both kinds of link open a page and share
            // _flagGesture.
            if (!_flagGesture)
            {
                return;
            }
            _flagGesture = false;
            LabelExt lbltemp = sender as LabelExt;
            if (lbltemp != null)
            {
                Navigation.PushAsync(new RentalDetailPage(lbltemp.StyleId));
                // As for an edited comment, the page subscribes and reloads again on return.
                _subscriptionCount++;
                _analytics.Track(EnumAnalytics.BookingDetailPage, "Linking redirection", "Booking to Rental");
            }
        }

        /// <summary>
        /// Edit Comment
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditComment_Tapped(object sender, EventArgs e)
        {
            // No network check here, unlike the task and rental links; the flag still blocks a
            // second tap until the page appears again.
            if (!_flagGesture)
                return;
            _flagGesture = false;
            // The sender is the layout from GetEditImage, whose StyleId is the comment's Id.
            StackLayout imagebtn = sender as StackLayout;
            // display and focus View
            foreach (BookingCommentDetail bookingCommentDetail in _oModel.BookingDetail.CommentList)
            {
                // Every comment with a matching Id pushes an edit page and raises
                // _subscriptionCount, so OnAppearing reloads on return. If none matches, the flag
                // stays false until the next appearance.
                if (bookingCommentDetail.Id.Equals(imagebtn.StyleId))
                {
                    Navigation.PushAsync(new EditCommentPage(bookingCommentDetail));
                    _analytics.Track(EnumAnalytics.EditCommentPage, "Booking", "Clicked");
                    _subscriptionCount++;
                }
            }
        }

        /// <summary>
        /// Time Tapped
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Time_Tapped(object sender, EventArgs e)
        {
            // StyleId holds "commentId|state", with state 0 for the short time and 1 for the full
            // time, as set up in GetCommentLayout.
            Label timeLbl = sender as Label;
            foreach (BookingCommentDetail bookingCommentDetail in _oModel.BookingDetail.CommentList.Where(bookingCommentDetail => bookingCommentDetail.Id.Equals(timeLbl.StyleId.Split('|')[0])))
            {
                // Worked example: a StyleId of "c7|0" shows FullDisplayTime and becomes "c7|1"; a
                // second tap shows CommentDisplayTime again and restores "c7|0".
                if (Convert.ToInt32(timeLbl.StyleId.Split('|')[1]) == 0)
                {
                    timeLbl.Text = bookingCommentDetail.FullDisplayTime;
                    timeLbl.StyleId = bookingCommentDetail.Id + "|1";
                }
                else
                {
                    timeLbl.Text = bookingCommentDetail.CommentDisplayTime;
                    timeLbl.StyleId = bookingCommentDetail.Id + "|0";
                }
            }
        }

        /// <summary>
        /// Home_s the on clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void Home_OnClicked(object sender, EventArgs e)
        {
            // Returns to the root page; OnDisappearing then removes the subscriptions.
            Navigation.PopToRootAsync();
        }

        /// <summary>
        /// Add Sales Articles
        /// </summary>
        /// <param name="bookingDetailPageViewModel"></param>
        /// <param name="newMessage"></param>
        private void AddSalesArticles(BookingDetailPageViewModel bookingDetailPageViewModel, string newMessage)
        {
            List<Grid> listArticles = new List<Grid>();
            // Builds the sale articles only once: not while the list already has children, and not
            // after a build has been queued. In every other case it goes straight to the rental
            // articles.
            if (_oModel.BookingDetail != null && _oModel.BookingDetail.ReservationArticleSales != null &&
                _oModel.BookingDetail.ReservationArticleSales.Any() && StackSalesArticleList.Children.Count <= 0 &&
                !_isArticleDataLoaded)
            {
                int count = 1;

                // Sorted by Title in descending order.
                IOrderedEnumerable<ReservationArticleSale> oReservationArticleSales =
                    (from p in _oModel.BookingDetail.ReservationArticleSales orderby p.Title descending select p);
                foreach (ReservationArticleSale oReservationArticleSale in oReservationArticleSales)
                {
                    Grid absolutelayout = new Grid
                    {
                        ColumnSpacing = 0,
                        RowSpacing = 0
                    };
                    absolutelayout.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
                    absolutelayout.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
                    // Star widths 60:20:20 give the title 60% of the row, and quantity and amount
                    // 20% each.
                    absolutelayout.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(60, GridUnitType.Star)});
                    absolutelayout.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(20, GridUnitType.Star)});
                    absolutelayout.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(20, GridUnitType.Star)});

                    // Long titles are cut off at the end so they stay on one line in the 60%
                    // column.
                    LabelExt title = new LabelExt
                    {
                        CustomFont = Fonts.RobotoRegular.ToString(),
                        FontFamily = Fonts.RobotoRegular.ToString(),
                        FontSize = 15,
                        Text = oReservationArticleSale.Title,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        VerticalTextAlignment = TextAlignment.Center,
                        LineBreakMode = LineBreakMode.TailTruncation,
                        Margin = new Thickness(0, 7, 5, 7),
                        TextColor = Color.FromHex("#2e2e30")
                    };
                    absolutelayout.Children.Add(title, 0, 0);

                    LabelExt quantity = new LabelExt
                    {
                        CustomFont = Fonts.RobotoRegular.ToString(),
                        FontFamily = Fonts.RobotoRegular.ToString(),
                        FontSize = 15,
                        Text = "x" + oReservationArticleSale.Quantity,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        VerticalTextAlignment = TextAlignment.Center,
                        TextColor = Color.FromHex("#394c67")
                    };
                    absolutelayout.Children.Add(quantity, 1, 0);

                    LabelExt amount = new LabelExt
                    {
                        CustomFont = Fonts.RobotoRegular.ToString(),
                        FontFamily = Fonts.RobotoRegular.ToString(),
                        FontSize = 15,
                        Text = oReservationArticleSale.Amount,
                        IsVisible = oReservationArticleSale.IsShowAmount,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        VerticalTextAlignment = TextAlignment.Center,
                        TextColor = Color.FromHex("#00B248")
                    };
                    absolutelayout.Children.Add(amount, 2, 0);
                    StackLayout line = new StackLayout {HeightRequest = 1, BackgroundColor = Color.FromHex("#DEDEDE")};
                    // count starts at 1. With three articles the first two get a divider and the
                    // third does not, so the last row has no line under it.
                    if (count != oReservationArticleSales.Count()) absolutelayout.Children.Add(line, 0, 3);
                    Grid.SetColumnSpan(line, 3);
                    listArticles.Add(absolutelayout);
                    count++;
                }
                // The flag is set on the main thread together with the rows it protects. Rental
                // articles are built afterwards, so they always follow the sale articles.
                Device.BeginInvokeOnMainThread(() =>
                {
                    _isArticleDataLoaded = true;
                    StackSalesArticleList.Children.Clear();
                    listArticles.ForEach(c => StackSalesArticleList.Children.Add(c));
                    AddRentalArticles();
                });
            }
            else
            {
                // Rental articles are still rebuilt when the sale list is empty or already loaded.
                AddRentalArticles();
            }
        }

        /// <summary>
        /// Adds the rental articles.
        /// </summary>
        private void AddRentalArticles()
        {
            // With no rental orders the method returns early and leaves any rows already in
            // RentalArticleList.
            if (_oModel.BookingDetail?.ReservationRentalOrders == null ||
                !_oModel.BookingDetail.ReservationRentalOrders.Any()) return;
            List<Grid> lstrentalartilceList = new List<Grid>();
            int count = 1;

            // Sorted by Description in descending order; unlike the sale list, this one is cleared
            // and rebuilt on every call.
            IOrderedEnumerable<RentalOrders> rentalOrders =
                from p in _oModel.BookingDetail.ReservationRentalOrders orderby p.Description descending select p;
            foreach (RentalOrders reservationRentalOrders in rentalOrders)
            {
                Grid absolutelayout = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 5
                };
                // Rows 0 to 2 hold the description and the From and To values stacked in column 0,
                // while quantity and amount sit beside the description in row 0.
                absolutelayout.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
                absolutelayout.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
                absolutelayout.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
                absolutelayout.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
                absolutelayout.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(60, GridUnitType.Star)});
                absolutelayout.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(20, GridUnitType.Star)});
                absolutelayout.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(20, GridUnitType.Star)});

                LabelExt title = new LabelExt
                {
                    CustomFont = Fonts.RobotoRegular.ToString(),
                    FontFamily = Fonts.RobotoRegular.ToString(),
                    FontSize = 15,
                    Text = reservationRentalOrders.Description,
                    TextColor = Color.FromHex("#2e2e30")
                };
                absolutelayout.Children.Add(title, 0, 0);

                LabelExt fromLabel = new LabelExt
                {
                    CustomFont = Fonts.RobotoRegular.ToString(),
                    FontFamily = Fonts.RobotoRegular.ToString(),
                    FontSize = 15,
                    Text = reservationRentalOrders.From,
                    TextColor = Color.FromHex("#898989")
                };
                absolutelayout.Children.Add(fromLabel, 0, 1);

                LabelExt to = new LabelExt
                {
                    CustomFont = Fonts.RobotoRegular.ToString(),
                    FontFamily = Fonts.RobotoRegular.ToString(),
                    FontSize = 15,
                    Text = reservationRentalOrders.TO,
                    TextColor = Color.FromHex("#898989")
                };
                absolutelayout.Children.Add(to, 0, 2);

                LabelExt quantity = new LabelExt
                {
                    CustomFont = Fonts.RobotoRegular.ToString(),
                    FontFamily = Fonts.RobotoRegular.ToString(),
                    FontSize = 15,
                    Text = "x" + reservationRentalOrders.Quantity,
                    TextColor = Color.FromHex("#394c67")
                };
                absolutelayout.Children.Add(quantity, 1, 0);

                LabelExt amount = new LabelExt
                {
                    CustomFont = Fonts.RobotoRegular.ToString(),
                    FontFamily = Fonts.RobotoRegular.ToString(),
                    FontSize = 15,
                    IsVisible = reservationRentalOrders.IsShowAmount,
                    Text = reservationRentalOrders.Amount,
                    TextColor = Color.FromHex("#00B248")
                };
                
                
                absolutelayout.Children.Add(amount, 2, 0);
                StackLayout line = new StackLayout {HeightRequest = 1, BackgroundColor = Color.FromHex("#DEDEDE")};
                     
                // Same divider rule as the sale articles: every order except the last gets a line.
                if (count != rentalOrders.Count()) absolutelayout.Children.Add(line, 0, 3);
                Grid.SetColumnSpan(line, 3);
                lstrentalartilceList.Add(absolutelayout);
                count++;
            }

            // Clears and refills on the main thread, so only the newest build remains.
            Device.BeginInvokeOnMainThread(() =>
            {
                RentalArticleList.Children.Clear();
                lstrentalartilceList.ForEach(c => RentalArticleList.Children.Add(c));
            });
        }

        /// <summary>
        /// Toggles the sales articlesvisibility.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ToggleSalesArticlesvisibility(object sender, EventArgs eventArgs)
        {
            Grid tappedGrid = sender as Grid;
            if (tappedGrid?.StyleId == "ToggleSaleArticle")
            {
                // Rotation 180 marks a collapsed section and 0 an expanded one, each animated over
                // 300 ms; the rotation task is not awaited.
                if (_isSaleExpanded)
                {
                    _isSaleExpanded = false;
                    ImgSaleArticleToggle.RotateTo(180, 300);
                    StackSalesArticleList.IsVisible = false;
                }
                else
                {
                    _isSaleExpanded = true;
                    ImgSaleArticleToggle.RotateTo(0, 300);
                    StackSalesArticleList.IsVisible = true;
                }
            }
            else
            {
                if (_isRenalArticleExpanded)
                {
                    _isRenalArticleExpanded = false;
                    ImgRentalArticleToggle.RotateTo(180, 300);
                    RentalArticleList.IsVisible = false;
                }
                else
                {
                    _isRenalArticleExpanded = true;
                    ImgRentalArticleToggle.RotateTo(0, 300);
                    RentalArticleList.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Toggle Link Visibility
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void ToggleLinkVisibility(object sender, EventArgs eventArgs)
        {
            Grid tappedGrid = sender as Grid;
            // The task and rental link sections use their own expanded flags, and AddComments
            // resets both when it refills them.
            if (tappedGrid?.StyleId == "ToggleTasks")
            {
                if (_isTaskExpanded)
                {
                    _isTaskExpanded = false;
                    ImgTaskToggle.RotateTo(180, 300);
                    stackTasks.IsVisible = false;
                }
                else
                {
                    _isTaskExpanded = true;
                    ImgTaskToggle.RotateTo(0, 300);
                    stackTasks.IsVisible = true;
                }
            }
            else if (tappedGrid?.StyleId == "ToggleRental")
            {
                if (_isRenalExpanded)
                {
                    _isRenalExpanded = false;
                    ImgRentalToggle.RotateTo(180, 300);
                    stackRental.IsVisible = false;
                }
                else
                {
                    _isRenalExpanded = true;
                    ImgRentalToggle.RotateTo(0, 300);
                    stackRental.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Gets the attachment layout.
        /// </summary>
        /// <param name="bookingCommentDetail">The booking comment detail.</param>
        /// <returns></returns>
        private StackLayout GetAttachmentLayout(BookingCommentDetail bookingCommentDetail)
        {
            // Hidden when the comment has no file name. The StyleId carries the comment Id that
            // AttachmentTapped puts into the download URL.
            StackLayout attachmentLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                StyleId = bookingCommentDetail.Id,
                Margin = new Thickness(0, 5, 0, 0),
                IsVisible = !string.IsNullOrEmpty(bookingCommentDetail.FileName)
            };


            LabelExt fileLabel = new LabelExt()
            {
                CustomFont = Fonts.MontserratLight.ToString(),
                FontFamily = Fonts.MontserratLight.ToString(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(LabelExt)),
                Text = bookingCommentDetail.FileName,
                TextColor = Color.FromHex("#1795D7"),
            };

            Image attachmentImage = new Image
            {
                Source = "ic_attachment.png",
                StyleId = bookingCommentDetail.Id,
                HeightRequest = 20,
                WidthRequest = 20
            };

            attachmentLayout.Children.Add(attachmentImage);
            attachmentLayout.Children.Add(fileLabel);

            // The whole row (icon and file name) is the tap target.
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += AttachmentTapped;
            attachmentLayout.GestureRecognizers.Add(tapGestureRecognizer);
            return attachmentLayout;
        }

        /// <summary>
        /// Attachments the tapped.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void AttachmentTapped(object sender, EventArgs eventArgs)
        {
            StackLayout buttonSender = sender as StackLayout;
            // Builds
            // "{WSDLURL}/WebShopDocumentService.svc/ReservationAttachments/{WEBSHOPID}/en/{comment
            // Id}" from the application properties, with the language segment fixed to "en".
            string attachmentUrl = Properties.GetApplicationProperty("WSDLURL", true)?.ToString() +
                                   "/WebShopDocumentService.svc/ReservationAttachments/" +
                                   Properties.GetApplicationProperty("WEBSHOPID", true)?.ToString() + "/en/" +
                                   buttonSender.StyleId;
            // The URI is handed to the device to open outside the app.
            Device.OpenUri(new Uri(attachmentUrl));
        }

        /// <summary>
        /// Shows expired dialog
        /// </summary>
        private void ShowExitDialog()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // With a null accept button the dialog has only "Ok" as its cancel button, which
                // returns false, so closing it pops this page.
                bool isDisplayAlert = await DisplayAlert("Error",
                    "Booking not found.", null, "Ok");
                if (!isDisplayAlert) await Navigation.PopAsync();
            });
        }

        /// <summary>
        /// Allow the detail page to handle error while loading data
        /// </summary>
        /// <param name="bookingDetailPageViewModel"></param>
        /// <param name="s"></param>
        private void OnErrorInLoadingData(BookingDetailPageViewModel bookingDetailPageViewModel, string s)
        {
            // The view model and the message text are not used; any error message leads to the
            // same dialog.
            ShowExitDialog();
        }

        /// <summary>
        /// Gets the byte from URI.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <returns></returns>
        private byte[] GetByteFromUri(string uri)
        {
            // Starts as an empty array so GetCommentLayout can tell a failed download by its
            // length of zero.
            byte[] imageBytes = new byte[0];
            WebClient client = new WebClient();
            // A synchronous download on the caller's thread; a network or HTTP error gives an
            // empty array, so the comment shows the initial instead of a photo.
            try
            {
                imageBytes = client.DownloadData(new Uri(uri));
            }
            catch (WebException)
            {
            }
            return imageBytes;
        }

        /// <summary>
        /// Get Name Initial
        /// </summary>
        /// <param name="bookingCommentDetail"></param>
        /// <returns></returns>
        private CurvedCornersLabel GetNameInitialView(BookingCommentDetail bookingCommentDetail)
        {
            // Uses the first character of the trimmed name, or of the unknown-user text when the
            // name is empty or only spaces.
            string initial = !string.IsNullOrWhiteSpace(bookingCommentDetail.FullName)
                ? bookingCommentDetail.FullName.Trim().Substring(0, 1)
                : AppResource.UnknownUser.Trim().Substring(0, 1);
            // Radius 18 on a 36 by 36 label draws a circle. The colour comes from
            // Common.GetCircleColor for the initial as found, before it is upper-cased, so "
            // alpha" yields "a" for the colour and "A" as the text.
            CurvedCornersLabel shape = new CurvedCornersLabel
            {
                HeightRequest = 36,
                WidthRequest = 36,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = initial.ToUpper(),
                CurvedBackgroundColor = Color.FromHex(Common.GetCircleColor(initial)),
                CurvedCornerRadius = 18,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = Fonts.MontserratLight.ToString(),
                FontSize = Device.GetNamedSize(NamedSize.Medium, this),
                TextColor = Color.White
            };
            return shape;
        }

        /// <summary>
        /// Gets the circle image.
        /// </summary>
        /// <param name="imageData">The image data.</param>
        /// <returns></returns>
        private CircleImage GetCircleImage(byte[] imageData)
        {
            // Same 36 by 36 size as the initial badge, so either one fits the fixed first column
            // of a comment.
            CircleImage resultImage = new CircleImage
            {
                HeightRequest = 36,
                WidthRequest = 36,
                Source = imageData.ToImageSource(),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
            };
            return resultImage;
        }

        /// <summary>
        /// Gets the edit image.
        /// </summary>
        /// <param name="bookingCommentDetail">The booking comment detail.</param>
        /// <returns></returns>
        private StackLayout GetEditImage(BookingCommentDetail bookingCommentDetail)
        {
            // The edit control shows only on comments written by the signed-in employee. Its
            // StyleId holds the comment Id that EditComment_Tapped looks up.
            StackLayout editStackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                IsVisible = bookingCommentDetail.EmployeeId == App.Employee.EmployeeId,
                StyleId = bookingCommentDetail.Id,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            Image editImage = new Image
            {
                IsVisible = bookingCommentDetail.EmployeeId == App.Employee.EmployeeId,
                Source = "ic_edit.png",
                StyleId = bookingCommentDetail.Id,
                Aspect = Aspect.AspectFit,
                HeightRequest = 18,
                WidthRequest = 18,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            editStackLayout.Children.Add(editImage);
            return editStackLayout;
        }

        /// <summary>
        /// Gets the comment layout.
        /// </summary>
        /// <param name="bookingCommentDetail">The booking comment detail.</param>
        /// <param name="isLast">if set to <c>true</c> [is last].</param>
        /// <returns></returns>
        private Grid GetCommentLayout(BookingCommentDetail bookingCommentDetail, bool isLast)
        {
            // Column 0 is 36 units wide for the avatar. The rest is split by star ratio 3:55:40
            // into a gap, the name and text column, and the time and edit column.
            Grid absoluteLayout = new Grid { ColumnSpacing = 0, RowSpacing = 0, Padding = new Thickness(0, 15, 0, 0) };
            absoluteLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            absoluteLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            absoluteLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(36) });
            absoluteLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            absoluteLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55, GridUnitType.Star) });
            absoluteLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
            // Builds "{WSDLURL}WebShopImageService.svc/Employee/{WEBSHOPID}/{EmployeeId}" for the
            // author's photo.
            string postURL = Properties.GetApplicationProperty("WSDLURL", true)?.ToString() + "WebShopImageService.svc/Employee/" +
                             Properties.GetApplicationProperty("WEBSHOPID", true)?.ToString() + "/" +
                             bookingCommentDetail.EmployeeId;
            byte[] imageData = new byte[0];
            // No download is tried for a comment without an EmployeeId; the empty array then
            // selects the initial badge.
            if (bookingCommentDetail.EmployeeId != null)
            {
                imageData = GetByteFromUri(postURL);
            }
            // A non-empty download shows the photo; an empty one, from a missing Id or a failed
            // request, shows the initial.
            if (imageData.Length != 0)
            {
                CircleImage crclImage = GetCircleImage(imageData);
                absoluteLayout.Children.Add(crclImage, 0, 0);
            }
            else
            {
                CurvedCornersLabel resultCrclLabel = GetNameInitialView(bookingCommentDetail);
                absoluteLayout.Children.Add(resultCrclLabel, 0, 0);
            }
            StackLayout stkDetails = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 2 };
            LabelExt nameLabel = new LabelExt
            {
                CustomFont = Fonts.RobotoRegular.ToString(),
                FontFamily = Fonts.RobotoRegular.ToString(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(LabelExt)),
                Text = bookingCommentDetail.FullName == string.Empty ? AppResource.UnknownUser : bookingCommentDetail.FullName,
                TextColor = Color.FromHex("#2e2e30"),
                Margin = new Thickness(0, 0, 0, 7)
            };
            stkDetails.Children.Add(nameLabel);
            LabelExt commentLabel = new LabelExt()
            {
                CustomFont = Fonts.RobotoLight.ToString(),
                FontFamily = Fonts.RobotoLight.ToString(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(LabelExt)),
                Text = bookingCommentDetail.Comment.Trim(),
                TextColor = Color.FromHex("#2e2e30")
            };
            stkDetails.Children.Add(commentLabel);

            stkDetails.Children.Add(GetAttachmentLayout(bookingCommentDetail));
            // The "edited" marker is hidden unless the comment was edited.
            LabelExt isEditedLabel = new LabelExt()
            {
                CustomFont = Fonts.MontserratRegular.ToString(),
                FontFamily = Fonts.MontserratRegular.ToString(),
                FontSize = 12,
                Text = AppResource.Edited,
                Margin = new Thickness(0, 5, 0, 0),
                IsVisible = bookingCommentDetail.IsCommentEdited,
                TextColor = Color.FromHex("#b2b2b2")
            };
            stkDetails.Children.Add(isEditedLabel);

            absoluteLayout.Children.Add(stkDetails, 2, 0);
            StackLayout EditTimeLayout = new StackLayout() { Orientation = StackOrientation.Vertical };
            // The label starts with the short time and state 0 in its StyleId, the format
            // Time_Tapped parses and flips.
            LabelExt timeLabel = new LabelExt
            {
                CustomFont = Fonts.RobotoRegular.ToString(),
                FontFamily = Fonts.RobotoRegular.ToString(),
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.End,
                Text = bookingCommentDetail.CommentDisplayTime,
                TextColor = Color.FromHex("#b2b2b2"),
                VerticalTextAlignment = TextAlignment.Center,
                StyleId = bookingCommentDetail.Id + "|0"
            };
            EditTimeLayout.Children.Add(timeLabel);
            StackLayout imageEditLayout = GetEditImage(bookingCommentDetail);
            EditTimeLayout.Children.Add(imageEditLayout);
            // Two recognizers: the edit one goes on the edit layout, and the time one on the time
            // label, so each tap reaches its own handler.
            TapGestureRecognizer tabGestureRecognizer = new TapGestureRecognizer();
            tabGestureRecognizer.Tapped += EditComment_Tapped;
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += Time_Tapped;
            timeLabel.GestureRecognizers.Add(tapGestureRecognizer);
            imageEditLayout.GestureRecognizers.Add(tabGestureRecognizer);
            absoluteLayout.Children.Add(EditTimeLayout, 3, 0);
            // The divider sits in row 1 from column 2, under the text, and is transparent for the
            // oldest comment, which AddComments marks as last.
            StackLayout line = new StackLayout { HeightRequest = 1, BackgroundColor = isLast ? Color.Transparent : Color.FromHex("#DEDEDE"), Margin = new Thickness(0, 15, 0, 0) };
            absoluteLayout.Children.Add(line, 2, 1);
            Grid.SetColumnSpan(line, 3);
            return absoluteLayout;
        }
        #endregion
    }
}
