/*
 * Runs a filter and sort settings page for the booking list. The constructor wires tap recognizers
 * to rows and then calls SetRefineCriteria, which reads stored application properties and marks
 * the matching rows. Each tap handler swaps check icons and records the choice in the image's
 * StyleId, with the One and Zero markers meaning selected and cleared. ButtonApply_OnClicked reads
 * those StyleIds back, writes six properties and pops back with a refresh flag on the root
 * BookingListPage. Reset writes defaults and replays the tap handlers to match them, and StyleId
 * is the shared state that every handler must keep in step with the icon.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Infrastructure;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class BookingFilterPage : ContentPage
    {
        /// <summary>
        /// Resolved once in the constructor through DependencyService and used for the page-view,
        /// reset and apply events.
        /// </summary>
        private readonly IAnalyticsService _analytics;
        /// <summary>
        /// One recognizer instance can serve several rows; the handler tells rows apart by
        /// comparing the sender with the named layouts.
        /// </summary>
        private readonly TapGestureRecognizer _tgrCheckBox = new TapGestureRecognizer();
        /// <summary>
        /// Shared by the four sort rows, two for name order and two for time order; TgrRadio_Tapped
        /// finds the right pair from the sender.
        /// </summary>
        private readonly TapGestureRecognizer _tgrRadio = new TapGestureRecognizer();
        /// <summary>
        /// Shared by the Activity and Customer rows; choosing Activity also reveals the
        /// description-or-code choice.
        /// </summary>
        private readonly TapGestureRecognizer _tgrDisplay = new TapGestureRecognizer();
        /// <summary>
        /// Shared by the description and code rows inside LayActivityDisplay, which is visible only
        /// while Activity display is chosen.
        /// </summary>
        private readonly TapGestureRecognizer _tgrActivityDisplay = new TapGestureRecognizer();

        /// <summary>
        /// Builds the page and wires each row to its handler. SetRefineCriteria runs last so the
        /// stored settings overwrite the XAML defaults once every control exists.
        /// </summary>
        public BookingFilterPage(HomePage view)
        {
            InitializeComponent();

            // Employees with this flag never see the linked-only switch, but its StyleId is still
            // read when Apply is pressed.
            if (App.Employee.TaskflowHideMyTasks)
                stackChkBookingLinked.IsVisible = false;

            View = view;

            _analytics = DependencyService.Get<IAnalyticsService>();

            _tgrCheckBox.Tapped += TgrCheckBox_Tapped;
            stackChkBookingPlace.GestureRecognizers.Add(_tgrCheckBox);

            _tgrRadio.Tapped += TgrRadio_Tapped;
            stackRdBookingAZSortAsc.GestureRecognizers.Add(_tgrRadio);
            stackRdBookingAZSortDes.GestureRecognizers.Add(_tgrRadio);
            stackRdBookingTimeSortAsc.GestureRecognizers.Add(_tgrRadio);
            stackRdBookingTimeSortDes.GestureRecognizers.Add(_tgrRadio);

            // The two switches are Images tapped directly, so their handlers receive the Image
            // itself as sender, not a layout.
            var tgrOptionBooken = new TapGestureRecognizer();
            tgrOptionBooken.Tapped += TgrCheckTapped;
            switchChkBookingLinked.GestureRecognizers.Add(tgrOptionBooken);

            var tgrShowOptionalBooking = new TapGestureRecognizer();
            tgrShowOptionalBooking.Tapped += TgrOptionalBookingTapped;
            switchChkOptionalBooking.GestureRecognizers.Add(tgrShowOptionalBooking);

            _tgrDisplay.Tapped += TgrDisplay_Tapped;
            stackRdBookingActivity.GestureRecognizers.Add(_tgrDisplay);
            stackRdBookingCustomer.GestureRecognizers.Add(_tgrDisplay);

            _tgrActivityDisplay.Tapped += TgrActivityDisplay_Tapped;
            stackRdBookingActivityDesc.GestureRecognizers.Add(_tgrActivityDisplay);
            stackRdBookingActivityCode.GestureRecognizers.Add(_tgrActivityDisplay);

            SetRefineCriteria();
        }

        public HomePage View { get; set; }

        /// <summary>
        /// Restores default settings in storage first. It then calls the tap handlers with the
        /// default rows as sender, so icons and StyleIds match those defaults. The page stays open;
        /// Apply later stores whatever is on screen.
        /// </summary>
        public void Reset(object sender, EventArgs e)
        {
            Core.Properties.SetApplicationProperty("BookingTimeSort", Convert.ToString((int)BookingTimeSort.Newest));
            Core.Properties.SetApplicationProperty("BookingInfrastructureSort", Convert.ToString((int)BookingInfrastructureSort.Ascending));
            Core.Properties.SetApplicationProperty("BookingLinkFilter", Convert.ToString((int)BookingLinkFilter.All));
            Core.Properties.SetApplicationProperty("OptionalBooking", Convert.ToString((int)ShowOptionalBooking.Yes));
            Core.Properties.SetApplicationProperty("BookingDisplay", Convert.ToString((int)BookingDisplay.Activity));
            Core.Properties.SetApplicationProperty("ActivityDisplay", Convert.ToString((int)ActivityDisplay.Description));

            // Passing the Asc rows selects ascending name order and newest-first time order,
            // matching the stored defaults. If a row is already selected, TgrRadio_Tapped leaves
            // it as it is.
            TgrRadio_Tapped(stackRdBookingAZSortAsc, null);
            TgrRadio_Tapped(stackRdBookingTimeSortAsc, null);

            // The switch handlers toggle, so each StyleId is first set to the opposite of the
            // wanted state. The linked switch goes from One to Zero (All) and the optional switch
            // goes from Zero to One (Yes).
            switchChkBookingLinked.StyleId = Convert.ToString((int)Number.One);
            switchChkOptionalBooking.StyleId = Convert.ToString((int)Number.Zero);

            TgrCheckTapped(switchChkBookingLinked, null);
            // Like any tap on the optional switch, this call also sets IsReloadData on the root
            // page.
            TgrOptionalBookingTapped(switchChkOptionalBooking, null);
            TgrDisplay_Tapped(stackRdBookingActivity, null);
            TgrActivityDisplay_Tapped(stackRdBookingActivityDesc, null);

            // The place and infrastructure lists are stored as JSON. Each list is read, every item
            // is marked shown, and the list is written back. Both properties must already hold
            // JSON arrays for the loops to run.
            var Places =
                JsonConvert.DeserializeObject<List<Place>>(Convert.ToString(Core.Properties.GetApplicationProperty("Places")));
            var Infrastructures =
                JsonConvert.DeserializeObject<List<InfrastructureDetails>>(Convert.ToString(Core.Properties.GetApplicationProperty("Infrastructures")));

            foreach (var place in Places)
            {
                place.IsShow = true;
            }

            foreach (var details in Infrastructures)
            {
                details.IsShow = true;
            }

            Core.Properties.SetApplicationProperty("Places", JsonConvert.SerializeObject(Places));
            Core.Properties.SetApplicationProperty("Infrastructures", JsonConvert.SerializeObject(Infrastructures));

            _analytics.Track(EnumAnalytics.BookingFilterPage, "Booking filter reset", "Reset");

            // The pattern match sets the flag only when the root page really is a BookingListPage;
            // Apply uses a direct cast instead.
            if (Navigation.NavigationStack[0] is BookingListPage bookingList)
                bookingList.IsOnlyRefreshList = true;
        }

        /// <summary>
        /// Logs the screen open to analytics and, when tracing is on, to the event log;
        /// OnDisappearing logs the matching close.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            _analytics.Track(EnumAnalytics.BookingFilterPage);
            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_OPEN, "Booking Filter Page");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_CLOSE, "Booking Filter Page");
        }

        /// <summary>
        /// Radio pair for activity text: the description row selects description, and any other
        /// sender selects code. Apply reads the StyleId marker; the icon is only for display.
        /// </summary>
        private void TgrActivityDisplay_Tapped(object sender, EventArgs e)
        {
            var currentView = sender as StackLayout;
            if (currentView == stackRdBookingActivityDesc)
            {
                imageRdBookingActivityDesc.Source = "icn_check.png";
                imageRdBookingActivityCode.Source = null;
                imageRdBookingActivityDesc.StyleId = Convert.ToString((int)Number.One);
                imageRdBookingActivityCode.StyleId = Convert.ToString((int)Number.Zero);
            }
            else
            {
                imageRdBookingActivityCode.Source = "icn_check.png";
                imageRdBookingActivityDesc.Source = null;
                imageRdBookingActivityDesc.StyleId = Convert.ToString((int)Number.Zero);
                imageRdBookingActivityCode.StyleId = Convert.ToString((int)Number.One);
            }
        }

        /// <summary>
        /// Radio pair for what a booking shows. Choosing Customer hides the activity text choice
        /// but leaves its StyleIds untouched, so Apply still stores the last activity choice.
        /// </summary>
        private void TgrDisplay_Tapped(object sender, EventArgs e)
        {
            var currentView = sender as StackLayout;
            if (currentView == stackRdBookingActivity)
            {
                imageRdBookingActivity.Source = "icn_check.png";
                imageRdBookingCustomer.Source = null;
                imageRdBookingActivity.StyleId = Convert.ToString((int)Number.One);
                imageRdBookingCustomer.StyleId = Convert.ToString((int)Number.Zero);
                LayActivityDisplay.IsVisible = true;
            }
            else
            {
                imageRdBookingCustomer.Source = "icn_check.png";
                imageRdBookingActivity.Source = null;
                LayActivityDisplay.IsVisible = false;
                imageRdBookingActivity.StyleId = Convert.ToString((int)Number.Zero);
                imageRdBookingCustomer.StyleId = Convert.ToString((int)Number.One);
            }
        }

        /// <summary>
        /// Reads the four sort and filter values and the two display values from application
        /// properties, then sets both icon and StyleId for each control. A stored value that
        /// matches no switch case leaves that control as defined in XAML.
        /// </summary>
        private void SetRefineCriteria()
        {
            stackBookingCriteria.IsVisible = true;
            var bookingTimeSort =
                (BookingTimeSort)Convert.ToInt32(Core.Properties.GetApplicationProperty("BookingTimeSort"));
            var bookingInfrastructureSort =
                (BookingInfrastructureSort)Convert.ToInt32(Core.Properties.GetApplicationProperty("BookingInfrastructureSort"));
            var bookingLinkFilter =
                (BookingLinkFilter)Convert.ToInt32(Core.Properties.GetApplicationProperty("BookingLinkFilter"));
            var showOptionalBooking =
                (ShowOptionalBooking)Convert.ToInt32(Core.Properties.GetApplicationProperty("OptionalBooking"));

            // For time order, the Asc row stands for Newest and the Des row for Oldest.
            switch (bookingTimeSort)
            {
                case BookingTimeSort.Newest:
                    imageRdBookingTimeSortAsc.StyleId = Convert.ToString((int)Number.One);
                    imageRdBookingTimeSortAsc.Source = "icn_check.png";
                    imageRdBookingTimeSortDes.StyleId = Convert.ToString((int)Number.Zero);
                    imageRdBookingTimeSortDes.Source = null;
                    break;
                case BookingTimeSort.Oldest:
                    imageRdBookingTimeSortAsc.StyleId = Convert.ToString((int)Number.Zero);
                    imageRdBookingTimeSortAsc.Source = null;
                    imageRdBookingTimeSortDes.StyleId = Convert.ToString((int)Number.One);
                    imageRdBookingTimeSortDes.Source = "icn_check.png";
                    break;
            }

            // For name order, the Asc row stands for Ascending and the Des row for Descedning.
            switch (bookingInfrastructureSort)
            {
                case BookingInfrastructureSort.Ascending:
                    imageRdBookingAZSortAsc.StyleId = Convert.ToString((int)Number.One);
                    imageRdBookingAZSortAsc.Source = "icn_check.png";
                    imageRdBookingAZSortDes.StyleId = Convert.ToString((int)Number.Zero);
                    imageRdBookingAZSortDes.Source = null;
                    break;
                case BookingInfrastructureSort.Descedning:
                    imageRdBookingAZSortAsc.StyleId = Convert.ToString((int)Number.Zero);
                    imageRdBookingAZSortAsc.Source = null;
                    imageRdBookingAZSortDes.StyleId = Convert.ToString((int)Number.One);
                    imageRdBookingAZSortDes.Source = "icn_check.png";
                    break;
            }

            // Linked shows the checked icon and limits the list to linked bookings; All shows the
            // unchecked icon.
            switch (bookingLinkFilter)
            {
                case BookingLinkFilter.Linked:
                    switchChkBookingLinked.StyleId = Number.One.GetDescription();
                    switchChkBookingLinked.Source = "icn_checked.png";
                    break;
                case BookingLinkFilter.All:
                    switchChkBookingLinked.StyleId = Number.Zero.GetDescription();
                    switchChkBookingLinked.Source = "icn_unchecked.png";
                    break;
            }

            switch (showOptionalBooking)
            {
                case ShowOptionalBooking.Yes:
                    switchChkOptionalBooking.StyleId = Number.One.GetDescription();
                    switchChkOptionalBooking.Source = "icn_checked.png";
                    break;
                case ShowOptionalBooking.No:
                    switchChkOptionalBooking.StyleId = Number.Zero.GetDescription();
                    switchChkOptionalBooking.Source = "icn_unchecked.png";
                    break;
            }

            var bookingDisplay =
                (BookingDisplay)Convert.ToInt32(Core.Properties.GetApplicationProperty("BookingDisplay"));

            // Any stored display value other than Activity is treated as Customer, and the
            // activity text rows are then hidden.
            if (bookingDisplay == BookingDisplay.Activity)
            {
                imageRdBookingActivity.Source = "icn_check.png";
                imageRdBookingCustomer.Source = null;
                LayActivityDisplay.IsVisible = true;
                imageRdBookingActivity.StyleId = Number.One.GetDescription();
                imageRdBookingCustomer.StyleId = Number.Zero.GetDescription();

                var activityDisplay =
                    (ActivityDisplay)Convert.ToInt32(Core.Properties.GetApplicationProperty("ActivityDisplay"));
                // Only ActivityCode selects the code row; every other stored value selects
                // description.
                if (activityDisplay == ActivityDisplay.ActivityCode)
                {
                    imageRdBookingActivityCode.Source = "icn_check.png";
                    imageRdBookingActivityCode.StyleId = Number.One.GetDescription();
                    imageRdBookingActivityDesc.Source = null;
                    imageRdBookingActivityDesc.StyleId = Number.Zero.GetDescription();
                }
                else
                {
                    imageRdBookingActivityDesc.Source = "icn_check.png";
                    imageRdBookingActivityDesc.StyleId = Number.One.GetDescription();
                    imageRdBookingActivityCode.Source = null;
                    imageRdBookingActivityCode.StyleId = Number.Zero.GetDescription();
                }
            }
            else
            {
                imageRdBookingCustomer.Source = "icn_check.png";
                imageRdBookingActivity.Source = null;
                LayActivityDisplay.IsVisible = false;
                imageRdBookingActivity.StyleId = Number.Zero.GetDescription();
                imageRdBookingCustomer.StyleId = Number.One.GetDescription();
            }
        }

        /// <summary>
        /// Toggles the linked switch. A One marker becomes Zero with the unchecked icon; anything
        /// else becomes One with the checked icon, so an unset StyleId turns on at the first tap.
        /// The sender is expected to be an Image.
        /// </summary>
        private void TgrCheckTapped(object sender, EventArgs e)
        {
            var currentVew = sender as Image;
            if (currentVew.StyleId == Convert.ToString((int)Number.One))
            {
                currentVew.Source = "icn_unchecked.png";
                currentVew.StyleId = Convert.ToString((int)Number.Zero);
            }
            else
            {
                currentVew.Source = "icn_checked.png";
                currentVew.StyleId = Convert.ToString((int)Number.One);
            }
        }

        /// <summary>
        /// Applies the same toggle to the optional-booking switch, then sets IsReloadData on the
        /// root page. The root must be a BookingListPage for the cast to succeed.
        /// </summary>
        private void TgrOptionalBookingTapped(object sender, EventArgs e)
        {
            var currentVew = sender as Image;
            if (currentVew.StyleId == Convert.ToString((int)Number.One))
            {
                currentVew.Source = "icn_unchecked.png";
                currentVew.StyleId = Convert.ToString((int)Number.Zero);
            }
            else
            {
                currentVew.Source = "icn_checked.png";
                currentVew.StyleId = Convert.ToString((int)Number.One);
            }

            var optionPage = (BookingListPage)Navigation.NavigationStack[0];
            optionPage.IsReloadData = true;
        }

        /// <summary>
        /// Handles both radio pairs and takes each icon as the second child of its row, so every
        /// row must keep its Image at that index. For example, if time order shows Newest and the
        /// user taps the Des row (StyleId "Des"), the Des image is marked Zero. Des then becomes
        /// One with the check and Asc is cleared. Tapping a row that is already selected matches
        /// neither branch and changes nothing, so a pair always keeps one choice.
        /// </summary>
        private void TgrRadio_Tapped(object sender, EventArgs e)
        {
            var currentView = sender as StackLayout;
            Image asc = null;
            Image dec = null;

            // The sender must be one of the four sort rows; for any other sender, asc and dec stay
            // null.
            if (currentView == stackRdBookingAZSortAsc || currentView == stackRdBookingAZSortDes)
            {
                asc = stackRdBookingAZSortAsc.Children[1] as Image;
                dec = stackRdBookingAZSortDes.Children[1] as Image;
            }
            else if (currentView == stackRdBookingTimeSortAsc || currentView == stackRdBookingTimeSortDes)
            {
                asc = stackRdBookingTimeSortAsc.Children[1] as Image;
                dec = stackRdBookingTimeSortDes.Children[1] as Image;
            }

            // The row's own StyleId names its direction, while the image StyleId holds the
            // selection marker.
            if (currentView.StyleId == "Asc" && asc.StyleId == Convert.ToString((int)Number.Zero))
            {
                asc.Source = "icn_check.png";
                asc.StyleId = Convert.ToString((int)Number.One);
                dec.Source = null;
                dec.StyleId = Convert.ToString((int)Number.Zero);
            }
            else if (currentView.StyleId == "Des" && dec.StyleId == Convert.ToString((int)Number.Zero))
            {
                asc.Source = null;
                asc.StyleId = Convert.ToString((int)Number.Zero);
                dec.Source = "icn_check.png";
                dec.StyleId = Convert.ToString((int)Number.One);
            }
        }

        /// <summary>
        /// The places row pushes PlaceListFilterPage onto the navigation stack. The other branch
        /// treats the row as a checkbox, keeping the marker on the row and the icon on its second
        /// child.
        /// </summary>
        private void TgrCheckBox_Tapped(object sender, EventArgs e)
        {
            var currentView = sender as StackLayout;
            if (currentView == stackChkBookingPlace)
            {
                Navigation.PushAsync(new PlaceListFilterPage());
            }
            else
            {
                var imgRadio = (sender as StackLayout).Children[1] as Image;
                if (currentView.StyleId == Convert.ToString((int)Number.One))
                {
                    imgRadio.Source = "icn_unchecked.png";
                    currentView.StyleId = Convert.ToString((int)Number.Zero);
                }
                else
                {
                    imgRadio.Source = "icn_checked.png";
                    currentView.StyleId = Convert.ToString((int)Number.One);
                }
            }
        }

        /// <summary>
        /// Turns the on-screen choices into settings. Each choice depends on whether the matching
        /// control's StyleId equals the One marker. A control left unmarked yields the second
        /// option: Oldest, Descedning, All, No, Customer or ActivityCode.
        /// </summary>
        private void ButtonApply_OnClicked(object sender, EventArgs e)
        {
            // These starting values are replaced below before anything is stored.
            var bookingTimeSort = BookingTimeSort.Newest;
            var bookingInfrastructureSort = BookingInfrastructureSort.Ascending;
            var bookingLinkFilter = BookingLinkFilter.All;
            var showOptionalBooking = ShowOptionalBooking.Yes;

            bookingTimeSort = imageRdBookingTimeSortAsc.StyleId == Convert.ToString((int)Number.One)
                ? BookingTimeSort.Newest
                : BookingTimeSort.Oldest;
            bookingInfrastructureSort = imageRdBookingAZSortAsc.StyleId == Convert.ToString((int)Number.One)
                ? BookingInfrastructureSort.Ascending
                : BookingInfrastructureSort.Descedning;
            bookingLinkFilter = switchChkBookingLinked.StyleId == Number.One.GetDescription()
                ? BookingLinkFilter.Linked
                : BookingLinkFilter.All;
            showOptionalBooking = switchChkOptionalBooking.StyleId == Number.One.GetDescription()
                ? ShowOptionalBooking.Yes
                : ShowOptionalBooking.No;
            var bookingDisplay = imageRdBookingActivity.StyleId == Number.One.GetDescription()
                ? BookingDisplay.Activity
                : BookingDisplay.Customer;
            var activityDisplay = imageRdBookingActivityDesc.StyleId == Number.One.GetDescription()
                ? ActivityDisplay.ActivityDesc
                : ActivityDisplay.ActivityCode;

            // Each value is stored as the enum's integer text, which SetRefineCriteria parses with
            // Convert.ToInt32 the next time the page opens.
            Core.Properties.SetApplicationProperty("BookingTimeSort", Convert.ToString((int)bookingTimeSort));
            Core.Properties.SetApplicationProperty("BookingInfrastructureSort", Convert.ToString((int)bookingInfrastructureSort));
            Core.Properties.SetApplicationProperty("BookingLinkFilter", Convert.ToString((int)bookingLinkFilter));
            Core.Properties.SetApplicationProperty("OptionalBooking", Convert.ToString((int)showOptionalBooking));
            Core.Properties.SetApplicationProperty("BookingDisplay", Convert.ToString((int)bookingDisplay));
            Core.Properties.SetApplicationProperty("ActivityDisplay", Convert.ToString((int)activityDisplay));

            // After tracking, the root page is cast to BookingListPage and told to refresh only
            // its list, then this page is popped. The cast throws if the root is another page
            // type.
            _analytics.Track(EnumAnalytics.BookingFilterPage, "Booking filter applied", "Applied");

            ((BookingListPage)Navigation.NavigationStack[0]).IsOnlyRefreshList = true;
            Navigation.PopAsync();
        }

    }
}
