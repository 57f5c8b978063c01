/*
 * Lets the user choose how the activity list is sorted and filtered, and saves those choices as
 * application properties. The constructor wires tap handlers onto the layout and then copies the
 * stored settings into the controls. Each control's current state is kept in its StyleId, with "1"
 * meaning selected and "0" meaning not selected. The tap handlers change only those StyleIds and
 * the icons. Apply reads the StyleIds back, saves them as integer strings, flags the root activity
 * list to refresh and closes the page.
 */
using System;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;

using Xamarin.Forms;
using Xamarin.Essentials;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class ActivityFilterPage : ContentPage
    {
        /// <summary>
        /// Resolved once in the constructor and used by Reset, OnAppearing and Apply, so it must be
        /// set before any of them runs.
        /// </summary>
        IAnalyticsService _analytics;
        /// <summary>
        /// One recognizer is shared by every tappable checkbox row, and the handler tells the rows
        /// apart by the sender.
        /// </summary>
        readonly TapGestureRecognizer _tgrCheckBox = new TapGestureRecognizer();
        /// <summary>
        /// One recognizer serves all four sort rows; TgrRadio_Tapped uses the sender to pick the
        /// pair of rows it should change.
        /// </summary>
        readonly TapGestureRecognizer _tgrRadio = new TapGestureRecognizer();

        public ActivityFilterPage(HomePage view)
        {
            InitializeComponent();

            // Employees with TaskflowHideMyTasks never see the linked-activity option, so its
            // switch keeps whatever state SetRefineCriteria gives it.
            if (App.Employee.TaskflowHideMyTasks)
            {
                stackChkActivityLinked.IsVisible = false;
            }

            View = view;

            _analytics = DependencyService.Get<IAnalyticsService>();
            _tgrCheckBox.Tapped += TgrCheckBox_Tapped;
            stackChkActivityPlace.GestureRecognizers.Add(_tgrCheckBox);

            _tgrRadio.Tapped += TgrRadio_Tapped;
            stackRdActivityAZSortAsc.GestureRecognizers.Add(_tgrRadio);
            stackRdActivityAZSortDes.GestureRecognizers.Add(_tgrRadio);
            stackRdActivityTimeSortAsc.GestureRecognizers.Add(_tgrRadio);
            stackRdActivityTimeSortDes.GestureRecognizers.Add(_tgrRadio);

            var tgrCheck = new TapGestureRecognizer();
            tgrCheck.Tapped += TgrCheckTapped;
            switchChkActivityLinked.GestureRecognizers.Add(tgrCheck);

            // This runs after the handlers are wired, so the saved settings replace the XAML
            // defaults before the page is shown.
            SetRefineCriteria();
        }

        #region Public Properties
        public HomePage View { get; set; }
        #endregion

        #region Public Functions
        /// <summary>
        /// Saves the default settings right away (newest first, A to Z, all activities). It then
        /// drives the same tap handlers the user would use to redraw the controls, but the page
        /// stays open.
        /// </summary>
        public void Reset(object sender, EventArgs e)
        {
            Properties.SetApplicationProperty("ActivityTimeSort", Convert.ToString((int)ActivityTimeSort.Newest));
            Properties.SetApplicationProperty("ActivityLocationSort", Convert.ToString((int)ActivityLocationSort.Ascending));
            Properties.SetApplicationProperty("ActivityLinkFilter", Convert.ToString((int)ActivityLinkFilter.All));

            // These only select the "Asc" option when that row's StyleId is "Asc" and its icon is
            // not already selected; otherwise the call changes nothing.
            TgrRadio_Tapped(stackRdActivityAZSortAsc, null);
            TgrRadio_Tapped(stackRdActivityTimeSortAsc, null);

            // The switch is forced to "1" first so that the toggle below always ends at "0",
            // unchecked, whatever its state was.
            switchChkActivityLinked.StyleId = Convert.ToString((int)Number.One);
            TgrCheckTapped(switchChkActivityLinked, null);

            _analytics.Track(EnumAnalytics.ActivityFilterPage, "Activity filter reset", "Reset");

            // Unlike Apply, this uses a safe cast, so a different page at the root of the stack
            // simply skips the refresh flag.
            var _activityListPage = Navigation.NavigationStack[0] as ActivityListPage;
            if (_activityListPage != null)
                _activityListPage.IsOnlyRefreshList = true;
        }
        #endregion

        #region Override Functions
        protected override void OnAppearing()
        {
            base.OnAppearing();

            _analytics.Track(EnumAnalytics.ActivityFilterPage);

            // Screen open and close are logged only while event tracing is switched on.
            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_OPEN, "Activity Filter Page");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_CLOSE, "Activity Filter Page");
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Copies the three saved settings into the controls. The selected radio icon gets StyleId
        /// "1" and a check image, and its partner gets "0" and no image. A stored value that
        /// matches no case leaves that pair exactly as the XAML defined it.
        /// </summary>
        void SetRefineCriteria()
        {
            stackActivityCriteria.IsVisible = true;
            
            var timeSort = (ActivityTimeSort)Convert.ToInt32(Properties.GetApplicationProperty("ActivityTimeSort"));
            var locationSort = (ActivityLocationSort)Convert.ToInt32(Properties.GetApplicationProperty("ActivityLocationSort"));
            var linkFilter = (ActivityLinkFilter)Convert.ToInt32(Properties.GetApplicationProperty("ActivityLinkFilter"));

            switch (timeSort)
            {
                case ActivityTimeSort.Newest:
                    imageRdActivityTimeSortAsc.StyleId = Convert.ToString((int)Number.One);
                    imageRdActivityTimeSortAsc.Source = "icn_check.png";
                    imageRdActivityTimeSortDes.StyleId = Convert.ToString((int)Number.Zero);
                    imageRdActivityTimeSortDes.Source = null;
                    break;
                case ActivityTimeSort.Oldest:
                    imageRdActivityTimeSortAsc.StyleId = Convert.ToString((int)Number.Zero);
                    imageRdActivityTimeSortAsc.Source = null;
                    imageRdActivityTimeSortDes.StyleId = Convert.ToString((int)Number.One);
                    imageRdActivityTimeSortDes.Source = "icn_check.png";
                    break;
            }

            switch (locationSort)
            {
                case ActivityLocationSort.Ascending:
                    imageRdActivityAZSortAsc.StyleId = Convert.ToString((int)Number.One);
                    imageRdActivityAZSortAsc.Source = "icn_check.png";
                    imageRdActivityAZSortDes.StyleId = Convert.ToString((int)Number.Zero);
                    imageRdActivityAZSortDes.Source = null;
                    break;
                case ActivityLocationSort.Descedning:
                    imageRdActivityAZSortAsc.StyleId = Convert.ToString((int)Number.Zero);
                    imageRdActivityAZSortAsc.Source = null;
                    imageRdActivityAZSortDes.StyleId = Convert.ToString((int)Number.One);
                    imageRdActivityAZSortDes.Source = "icn_check.png";
                    break;
            }

            // Here the StyleId is written with GetDescription, and Apply compares against the same
            // form.
            switch (linkFilter)
            {
                case ActivityLinkFilter.Linked:
                    switchChkActivityLinked.StyleId = Number.One.GetDescription();
                    switchChkActivityLinked.Source = "icn_checked.png";
                    break;
                case ActivityLinkFilter.All:
                    switchChkActivityLinked.StyleId = Number.Zero.GetDescription();
                    switchChkActivityLinked.Source = "icn_unchecked.png";
                    break;
            }
        }

        /// <summary>
        /// Flips a checkbox image between "1"/checked and anything else to "1"; any StyleId other
        /// than "1", including null, counts as unchecked.
        /// </summary>
        void TgrCheckTapped(object sender, EventArgs e)
        {
            var image = sender as Image;

            if (image.StyleId == Convert.ToString((int)Number.One))
            {
                image.Source = "icn_unchecked.png";
                image.StyleId = Convert.ToString((int)Number.Zero);
            }
            else
            {
                image.Source = "icn_checked.png";
                image.StyleId = Convert.ToString((int)Number.One);
            }
        }

        /// <summary>
        /// Handles the two radio pairs. The sender picks the pair, and Children[1] of each row must
        /// be its indicator image. The tapped row's own StyleId ("Asc" or "Des") decides which side
        /// is selected.
        /// </summary>
        void TgrRadio_Tapped(object sender, EventArgs e)
        {
            var _radio = sender as StackLayout;
            Image _image1 = null, _image2 = null;

            if (_radio == stackRdActivityAZSortAsc || _radio == stackRdActivityAZSortDes)
            {
                _image1 = stackRdActivityAZSortAsc.Children[1] as Image;
                _image2 = stackRdActivityAZSortDes.Children[1] as Image;
            }
            else if (_radio == stackRdActivityTimeSortAsc || _radio == stackRdActivityTimeSortDes)
            {
                _image1 = stackRdActivityTimeSortAsc.Children[1] as Image;
                _image2 = stackRdActivityTimeSortDes.Children[1] as Image;
            }

            // A row is only selected when its image is currently "0". For example, with Asc at "1"
            // and Des at "0", tapping Des swaps them, while tapping Asc again does nothing, so one
            // side always stays selected.
            if (_radio.StyleId == "Asc" && _image1.StyleId == Convert.ToString((int)Number.Zero))
            {
                _image1.Source = "icn_check.png";
                _image1.StyleId = Convert.ToString((int)Number.One);
                _image2.Source = null;
                _image2.StyleId = Convert.ToString((int)Number.Zero);
            }
            else if (_radio.StyleId == "Des" && _image2.StyleId == Convert.ToString((int)Number.Zero))
            {
                _image1.Source = null;
                _image1.StyleId = Convert.ToString((int)Number.Zero);
                _image2.Source = "icn_check.png";
                _image2.StyleId = Convert.ToString((int)Number.One);
            }
        }

        /// <summary>
        /// The place row opens the location filter page instead of toggling. Any other row flips
        /// its own StyleId and the icon at Children[1], using the same "1"/"0" convention.
        /// </summary>
        void TgrCheckBox_Tapped(object sender, EventArgs e)
        {
            var _checkbox = sender as StackLayout;
            if (_checkbox == stackChkActivityPlace)
            {
                Navigation.PushAsync(new LocationListFilterPage());
            }
            else
            {
                var _image = _checkbox.Children[1] as Image;
                if (_checkbox.StyleId == Convert.ToString((int)Number.One))
                {
                    _image.Source = "icn_unchecked.png";
                    _checkbox.StyleId = Convert.ToString((int)Number.Zero);
                }
                else
                {
                    _image.Source = "icn_checked.png";
                    _checkbox.StyleId = Convert.ToString((int)Number.One);
                }
            }
        }

        /// <summary>
        /// The initial values below are overwritten at once. The result comes only from the
        /// StyleIds, so any state other than "1" on the first option of a pair saves the second
        /// option.
        /// </summary>
        void ButtonApply_OnClicked(object sender, EventArgs e)
        {
            ActivityTimeSort timeSort = ActivityTimeSort.Newest;
            ActivityLocationSort locationSort = ActivityLocationSort.Ascending;
            ActivityLinkFilter linkFilter = ActivityLinkFilter.All;

            // For example, if the time Asc image holds "1" this saves Newest; if it holds "0" or
            // null this saves Oldest.
            timeSort = imageRdActivityTimeSortAsc.StyleId == Convert.ToString((int)Number.One) ? ActivityTimeSort.Newest : ActivityTimeSort.Oldest;
            locationSort = imageRdActivityAZSortAsc.StyleId == Convert.ToString((int)Number.One) ? ActivityLocationSort.Ascending : ActivityLocationSort.Descedning;
            linkFilter = switchChkActivityLinked.StyleId == Number.One.GetDescription() ? ActivityLinkFilter.Linked : ActivityLinkFilter.All;

            Properties.SetApplicationProperty("ActivityTimeSort", Convert.ToString((int)timeSort));
            Properties.SetApplicationProperty("ActivityLocationSort", Convert.ToString((int)locationSort));
            Properties.SetApplicationProperty("ActivityLinkFilter", Convert.ToString((int)linkFilter));

            _analytics.Track(EnumAnalytics.ActivityFilterPage, "Activity filter applied", "Applied");

            ((ActivityListPage)Navigation.NavigationStack[0]).IsOnlyRefreshList = true;

            // Pops without awaiting, after the settings are saved and the refresh flag is set, so
            // the list page reads the new values when it reappears.
            Navigation.PopAsync();
        }
        #endregion
    }
}
