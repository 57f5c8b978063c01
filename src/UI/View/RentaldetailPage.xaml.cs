/*
 * Shows one rental order's details: linked task and booking links, plus a list of rental order
 * lines. The constructor stores the rental ID, subscribes to the view model's "BookingData" and
 * "Error" messages, and wires the two section headers to collapse toggles. When data arrives,
 * AddRentalData builds tappable labels and then AddRentalArticles builds one grid per order line;
 * the UI changes are queued onto the main thread. Tapping a task or booking label pushes its
 * detail page, and on return OnAppearing subscribes again and reruns the view model's
 * RentalDetails command. Subscriptions are dropped in OnDisappearing, and _subscriptionCount and
 * _flagGesture carry state across that round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingDetails;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;


namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class RentalDetailPage : ContentPage
    {
        private readonly RentalDetailPageViewModel _oModel;
        /// <summary>
        /// Starts at 0; the first appearance moves it to 1, and a later value above zero on
        /// appearing selects the resubscribe-and-reload branch.
        /// </summary>
        private int _subscriptionCount; //Maintaining subscription's count to avoid multiple calls of subscribe or Unsubscribe
        /// <summary>
        /// Set false by the first link tap so further taps are ignored until the page appears
        /// again.
        /// </summary>
        private bool _flagGesture = true;
        /// <summary>
        /// Resolved through DependencyService in the constructor after InitializeComponent;
        /// OnAppearing and both tap handlers use it.
        /// </summary>
        private IAnalyticsService _analytics;
        /// <summary>
        /// Tracks whether the article list is shown, so each header tap can flip it and pick the
        /// arrow rotation.
        /// </summary>
        private bool _isRentalExpanded = true;
        /// <summary>
        /// Tracks whether the task links are shown; AddRentalData resets it to true when it clears
        /// old task labels.
        /// </summary>
        private bool _isTaskExpanded = true;

        public RentalDetailPage(string rentalId)
        {
            // The ID is stored through a static member before InitializeComponent runs, and
            // InitializeComponent is what supplies the BindingContext that is cast further down.
            RentalDetailPageViewModel.SetRentalOrderID(rentalId);
            // Both subscriptions are made before the view model exists, so a message sent while
            // loading is still received; OnAppearing renews both after a return.
            MessagingCenter.Subscribe<RentalDetailPageViewModel, string>(this, "BookingData", AddRentalData);
            MessagingCenter.Subscribe<RentalDetailPageViewModel, string>(this, "Error", OnErrorInLoadingData);
            Console.WriteLine("----Subscribe-------------");
            InitializeComponent();
            _analytics = DependencyService.Get<IAnalyticsService>();
            // Gesture recognizers for switching rental articles collapse  mode
            var tgr = new TapGestureRecognizer();
            tgr.Tapped += ToggleSalesArticlesvisibility;
            RentalArticleHeader.GestureRecognizers.Add(tgr);

            // Gesture recognizers for switching tasks collapse  mode
            var tgrLink = new TapGestureRecognizer();
            tgrLink.Tapped += ToggleLinkVisibility;
            TaskHeader.GestureRecognizers.Add(tgrLink);

            // The view model comes from the BindingContext set by InitializeComponent, so this
            // cast must follow that call.
            _oModel = (RentalDetailPageViewModel)BindingContext;
            BindingContext = _oModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _analytics.Track(EnumAnalytics.RentalDetailPage);
            if(App.EventLogManager.IsStartTracingEvents)App.EventLogManager.AddLog(TracingEvent.SCREEN_OPEN,nameof(RentalDetailPage));
            // Re-enables the link taps that the previous navigation disabled.
            _flagGesture = true;
            // Worked trace: the first appearance finds 0 and raises it to 1 with no extra
            // subscribe, because the constructor already subscribed. A link tap raises it to 2 and
            // the disappearance lowers it to 1, so the return finds 1 and takes the else branch.
            if (_subscriptionCount == 0)
            {
                _subscriptionCount++;
            }
            else
            {
                //Subscribe again because this page is disappeared, so our subscription is gone
                MessagingCenter.Subscribe<RentalDetailPageViewModel, string>(this, "BookingData", AddRentalData);
                MessagingCenter.Subscribe<RentalDetailPageViewModel, string>(this, "Error", OnErrorInLoadingData);
                // Reloads the rental data so that a fresh "BookingData" message rebuilds the task,
                // booking and article sections.
                _oModel.RentalDetails.Execute(null);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if(App.EventLogManager.IsStartTracingEvents)App.EventLogManager.AddLog(TracingEvent.SCREEN_CLOSE,nameof(RentalDetailPage));
            MessagingCenter.Unsubscribe<RentalDetailPageViewModel, string>(this, "BookingData");
            MessagingCenter.Unsubscribe<RentalDetailPageViewModel, string>(this, "Error");

            //This page is disappeared, so unsubscribe it
            Console.WriteLine("----Unsubscribe-------------");
            // Together with the increment made after each push, this keeps the count above zero
            // while a linked page is on top, so the return takes the resubscribe branch.
            _subscriptionCount--;
        }


        /// <summary>
        /// Called for each "BookingData" message, and the message text is not read. Labels are
        /// built on the calling thread and attached inside a main-thread callback. The try covers
        /// only building the labels and queuing that callback, so an exception inside the callback
        /// is not caught here, and the loader is hidden once the callback is queued.
        /// </summary>
        private void AddRentalData(RentalDetailPageViewModel rentalDetailPageViewModel, string newMessage)
        {
            Common.DisplayLoader(true);
            try
            {
                var listTasks = new List<Label>();
                var listBooking = new List<Label>();

                if (_oModel.RentalDetail?.EmployeeTasks != null && _oModel.RentalDetail.EmployeeTasks.Any())
                {
                    // A single recognizer is shared by every task label; the handler tells the
                    // labels apart by sender and reads the task Id from StyleId.
                    var tgr = new TapGestureRecognizer();
                    tgr.Tapped += TgrTask_Tapped;

                    foreach (var label in from taskDetail in _oModel.RentalDetail.EmployeeTasks
                                          select new LabelExt()
                                          {
                                              CustomFont = Fonts.RobotoLight.ToString(),
                                              FontFamily = Fonts.RobotoLight.ToString(),
                                              FontSize = 16,
                                              Text = taskDetail.WorkType.Name,
                                              TextColor = Color.FromHex("#1795D7"),
                                              StyleId = taskDetail.Id
                                          })
                    {
                        label.GestureRecognizers.Add(tgr);
                        listTasks.Add(label);
                    }
                }

                // The booking link is added only when ActivityName is set; its StyleId carries the
                // ReservationId that TgrBooking_Tapped passes to BookingDetailPage.
                if (_oModel.RentalDetail?.ActivityName != null)
                {
                    // Add booking
                    var tgrBooking = new TapGestureRecognizer();
                    tgrBooking.Tapped += TgrBooking_Tapped;

                    var label = new LabelExt()
                    {
                        CustomFont = Fonts.RobotoLight.ToString(),
                        FontFamily = Fonts.RobotoLight.ToString(),
                        FontSize = 16,
                        Text = _oModel.RentalDetail.ActivityName,
                        TextColor = Color.FromHex("#1795D7"),
                        StyleId = _oModel.RentalDetail.ReservationId
                    };
                    label.GestureRecognizers.Add(tgrBooking);
                    listBooking.Add(label);
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    // A non-empty stack means this is a reload. Old labels are removed, and the
                    // section is forced back to expanded with the arrow at 0 degrees, so the
                    // toggle state matches what is shown.
                    if (stackTasks.Children.Count > 0)
                    { // check for refresh
                        stackTasks.Children.Clear();
                        _isTaskExpanded = true;
                        ImgTaskToggle.RotateTo(0);
                        stackTasks.IsVisible = true;
                    }

                    if (stackBookings.Children.Count > 0)
                    { // check for refresh
                        stackBookings.Children.Clear();
                    }

                    listTasks.ForEach(t => stackTasks.Children.Add(t));
                    listBooking.ForEach(t => stackBookings.Children.Add(t));

                    // Runs inside the main-thread callback, so the article list is rebuilt after
                    // the link sections are filled.
                    AddRentalArticles();
                });
            }
            catch (Exception ex)
            {
                Logger.Log("Error in AddComments : ", ex);
            }
            finally
            {
                Common.DisplayLoader(false);
            }
        }

        /// <summary>
        /// Does nothing without a network connection, and shows a toast instead. Otherwise it lets
        /// only the first tap through until OnAppearing re-enables taps. It increments
        /// _subscriptionCount so the later disappearance leaves it above zero.
        /// </summary>
        private void TgrTask_Tapped(object sender, EventArgs e)
        {
            // Navigate to task detail on task click
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }

            if (!_flagGesture) return;
            _flagGesture = false;

            var lblController = sender as LabelExt;
            if (lblController != null)
            {
                // PushAsync is not awaited, so the counter and analytics update run right after
                // navigation starts.
                Navigation.PushAsync(new TaskDetailPage(lblController.StyleId));
                _subscriptionCount++;
                _analytics.Track(EnumAnalytics.RentalDetailPage, "Linking redirection", "Rental to Task");
            }
        }

        /// <summary>
        /// Mirrors TgrTask_Tapped: the network check, the single-tap guard and the counter
        /// increment behave the same, but it opens BookingDetailPage with the ReservationId held in
        /// StyleId.
        /// </summary>
        private void TgrBooking_Tapped(object sender, EventArgs e)
        {
            // Navigate to booking detail on booking click
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }

            if (!_flagGesture) return;
            _flagGesture = false;

            var lblController = sender as LabelExt;
            if (lblController != null)
            {
                Navigation.PushAsync(new BookingDetailPage(lblController.StyleId));
                _subscriptionCount++;
                _analytics.Track(EnumAnalytics.RentalDetailPage, "Linking redirection", "Rental to Booking");
            }
        }


        private void Home_OnClicked(object sender, EventArgs e)
        {
            // Not awaited; clears the whole navigation stack back to the root page.
            Navigation.PopToRootAsync();
        }      

        /// <summary>
        /// Returns early on a null or empty line list, and the articles already shown are then left
        /// in place. Lines are ordered by Description, descending. Each line gets a grid with three
        /// star-sized columns in a 60:20:20 ratio and four auto rows: description, quantity and
        /// amount in row 0, From in row 1, TO in row 2, and a separator in row 3.
        /// </summary>
        private void AddRentalArticles()
        {
            if (_oModel.RentalDetail?.RentalOrderLines == null || !_oModel.RentalDetail.RentalOrderLines.Any()) return;
            var listArticles = new List<Grid>();

            var count = 1;
            foreach (var rentalOrderLine in from p in _oModel.RentalDetail.RentalOrderLines orderby p.Description descending select p)
            {
                var grd = new Grid()
                {
                    ColumnSpacing = 0,
                    RowSpacing = 5
                };
                grd.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grd.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grd.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grd.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                grd.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });
                grd.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
                grd.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

                var lblProductName = new LabelExt()
                {
                    CustomFont = Fonts.RobotoRegular.ToString(),
                    FontFamily = Fonts.RobotoRegular.ToString(),
                    FontSize = 15,
                    Text = rentalOrderLine.Description,
                    TextColor = Color.FromHex("#2e2e30")
                };
                grd.Children.Add(lblProductName, 0, 0);

                var lblRentalFrom = new LabelExt()
                {
                    CustomFont = Fonts.RobotoRegular.ToString(),
                    FontFamily = Fonts.RobotoRegular.ToString(),
                    FontSize = 15,
                    Text = rentalOrderLine.From,
                    TextColor = Color.FromHex("#898989")
                };
                grd.Children.Add(lblRentalFrom, 0, 1);

                var lblRentalTo = new LabelExt()
                {
                    CustomFont = Fonts.RobotoRegular.ToString(),
                    FontFamily = Fonts.RobotoRegular.ToString(),
                    FontSize = 15,
                    Text = rentalOrderLine.TO,
                    TextColor = Color.FromHex("#898989")
                };
                grd.Children.Add(lblRentalTo, 0, 2);

                var lblRentalQuantity = new LabelExt()
                {
                    CustomFont = Fonts.RobotoRegular.ToString(),
                    FontFamily = Fonts.RobotoRegular.ToString(),
                    FontSize = 15,
                    Text = "x" + rentalOrderLine.Quantity,
                    TextColor = Color.FromHex("#394c67")
                };
                grd.Children.Add(lblRentalQuantity, 1, 0);

                var lblRentalAmount = new LabelExt()
                {
                    CustomFont = Fonts.RobotoRegular.ToString(),
                    FontFamily = Fonts.RobotoRegular.ToString(),
                    FontSize = 15,
                    Text = rentalOrderLine.Amount,
                    IsVisible = rentalOrderLine.IsShowAmount,
                    TextColor = Color.FromHex("#00B248")
                };
                grd.Children.Add(lblRentalAmount, 2, 0);

                var sl = new StackLayout() { HeightRequest = 1, BackgroundColor = Color.FromHex("#DEDEDE") };

                // The separator is added to every line except the last: with 3 lines, count is 1
                // and 2 for the first two, which get the line, and 3 for the last, which matches
                // Count() and does not.
                if (count != _oModel.RentalDetail.RentalOrderLines.Count())
                    grd.Children.Add(sl, 0, 3);
                Grid.SetColumnSpan(sl, 3);

                listArticles.Add(grd);
                count++;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                // Clearing first means a reload replaces the old article grids instead of adding
                // to them.
                RentalArticleList.Children.Clear();
                listArticles.ForEach(c => RentalArticleList.Children.Add(c));
            });
        }

        /// <summary>
        /// Each tap flips _isRentalExpanded. Collapsing rotates the arrow to 180 degrees and hides
        /// the list, and expanding turns it back to 0 and shows the list.
        /// </summary>
        private void ToggleSalesArticlesvisibility(object sender, EventArgs eventArgs)
        {
            var grid = sender as Grid;

            if (_isRentalExpanded)
            {
                _isRentalExpanded = false;
                ImgRentalArticleToggle.RotateTo(180);
                RentalArticleList.IsVisible = false;
            }
            else
            {
                _isRentalExpanded = true;
                ImgRentalArticleToggle.RotateTo(0);
                RentalArticleList.IsVisible = true;
            }
        }

        /// <summary>
        /// Same flip as the article toggle, applied to the task link stack and its arrow.
        /// </summary>
        private void ToggleLinkVisibility(object sender, EventArgs eventArgs)
        {
            var grid = sender as Grid;

            if (_isTaskExpanded)
            {
                _isTaskExpanded = false;
                ImgTaskToggle.RotateTo(180);
                stackTasks.IsVisible = false;
            }
            else
            {
                _isTaskExpanded = true;
                ImgTaskToggle.RotateTo(0);
                stackTasks.IsVisible = true;
            }
        }

        private void ShowExitDialog()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // There is no accept button, so the only button, "Ok", is the cancel button and
                // returns false; tapping it pops this page.
                var result = await DisplayAlert("Error", "Rental not found.", null, "Ok");
                if (!result)
                    await Navigation.PopAsync();
            });
        }

        /// <summary>
        /// Handles the "Error" message; the sender and the message text are not read, and the same
        /// "Rental not found." dialog is always shown.
        /// </summary>
        private void OnErrorInLoadingData(
            RentalDetailPageViewModel bookingDetailPageViewModel, string newMessage)
        {
            ShowExitDialog();
        }
    }
}
