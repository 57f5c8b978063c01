/*
 * Filter screen that lets the user choose which places and infrastructures are shown, with places
 * grouped under their infrastructure in an expandable list. State lives in two lists, places and
 * infrastructures, read from and written back as JSON to the "Places" and "Infrastructures"
 * application properties. The view model announces loaded groups with a "Done" message, and list
 * cells send status toggles and header taps through MessagingCenter. Each handler updates the
 * lists, persists them, and then either asks the view model to refresh or rebuilds the displayed
 * groups itself. Applying saves the choices and pops the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Infrastructure;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class PlaceListFilterPage : ContentPage
    {
        /// <summary>
        /// Supplies the grouped places and runs the save and refresh commands; PopulatePlaceList
        /// also creates it if it is still null.
        /// </summary>
        private PlaceFilterViewModel _oModel;
        /// <summary>
        /// Groups as delivered by the view model, holding every place and the Expanded state that
        /// header taps toggle.
        /// </summary>
        private ObservableCollection<PlaceFilterViewModel.GroupListPlaces> _allGroups;
        /// <summary>
        /// Display copy built by UpdateListContent in the same order as _allGroups, one entry per
        /// group; HeaderTapped relies on that order.
        /// </summary>
        private ObservableCollection<PlaceFilterViewModel.GroupListPlaces> _expandedGroups;
        /// <summary>
        /// Working copy replaced from the "Places" property on each "Done" message and serialized
        /// back after each change.
        /// </summary>
        private List<Place> _placeList = new List<Place>();
        private List<InfrastructureDetails> _infraList = new List<InfrastructureDetails>();
        /// <summary>
        /// Cleared after the first "Done" message, so the visibility reset in PopulatePlaceList
        /// runs once per page instance.
        /// </summary>
        private bool _isInitialLoading = true;
        private IAnalyticsService _analytics;
        public PlaceListFilterPage()
        {
            try
            {
                InitializeComponent();
                _analytics = DependencyService.Get<IAnalyticsService>();

                // Subscriptions are made once, here, and removed in OnDisappearing; sender types
                // and names must match the Unsubscribe calls exactly.
                MessagingCenter.Subscribe<PlaceFilterViewModel, string>(this, "Done", PopulatePlaceList);
                MessagingCenter.Subscribe<PlaceFastCell, string>(this, "UpdateStatus", UpdateStatus);
                MessagingCenter.Subscribe<InfraFastCell, string>(this, "UpdateInfraStatus", UpdateInfraStatus);
                MessagingCenter.Subscribe<InfraFastCell, PlaceFilterViewModel.GroupListPlaces>(this, "HeaderTapped", HeaderTapped);

                _oModel = new PlaceFilterViewModel();
               
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
        }
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                _analytics.Track(EnumAnalytics.PlaceListFilterPage);
                if (App.EventLogManager.IsStartTracingEvents)
                    App.EventLogManager.AddLog(TracingEvent.SCREEN_OPEN, "PlaceListFilterPage");
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_CLOSE, "PlaceListFilterPage");
            MessagingCenter.Unsubscribe<PlaceFilterViewModel, string>(this, "Done");
            MessagingCenter.Unsubscribe<PlaceFastCell, string>(this, "UpdateStatus");
            MessagingCenter.Unsubscribe<InfraFastCell, string>(this, "UpdateInfraStatus");
            MessagingCenter.Unsubscribe<InfraFastCell, PlaceFilterViewModel.GroupListPlaces>(this, "HeaderTapped");
            // Runs after the handlers are removed, so a "Done" message sent during the save no
            // longer reaches PopulatePlaceList.
            _oModel.SavePlaceCommand.Execute(null);
           
        }
        private void ButtonApply_OnClicked(object sender, EventArgs e)
        {
            // Each Grid row is read as a place: its StyleId is the place id, and the StyleId of
            // its second child, cast to Image, is the flag. Non-Grid children are skipped.
            foreach (Xamarin.Forms.View child in StackMain.Children)
            {
                if (child.GetType() == typeof(Grid))
                {
                    // A flag equal to the string of (int)Number.One shows every place with that
                    // id; any other value hides them.
                    if ((((child as Grid).Children[1]) as Image).StyleId == Convert.ToString((int)Number.One))
                    {
                        var place = _placeList.Where(p => p.Id == ((child as Grid).StyleId));
                        foreach (var item in place)
                        {
                            item.IsShow = true;
                        }
                    }
                    else
                    {
                        var place = _placeList.Where(p => p.Id == ((child as Grid).StyleId));
                        foreach (var item in place)
                        {
                            item.IsShow = false;
                        }
                    }

                }

            }

            // Only places are written here; the infrastructure flags were already persisted by the
            // handlers and UpdateListContent.
            Properties.SetApplicationProperty("Places", JsonConvert.SerializeObject(_placeList), false);

            // Only the root of the navigation stack is checked; if it is a BookingListPage, it is
            // told to refresh just its list.
            BookingListPage bookingList = Navigation.NavigationStack[0] as BookingListPage;
            if (bookingList != null)
                bookingList.IsOnlyRefreshList = true;
            Navigation.PopAsync();
        }

        /// <summary>
        /// Makes every place and infrastructure visible and persists both lists. It then runs
        /// GroupRefreshList instead of rebuilding the display here.
        /// </summary>
        private void Reset(object sender, EventArgs e)
        {
            foreach (var child in _placeList)
            {
                child.IsShow = true;
            }
            foreach (var child in _infraList)
            {
                child.IsShow = true;
            }
            Properties.SetApplicationProperty("Places", JsonConvert.SerializeObject(_placeList), false);
            Properties.SetApplicationProperty("Infrastructures", JsonConvert.SerializeObject(_infraList), false);
            _oModel.GroupRefreshList.Execute(null);
        }

        /// <summary>
        /// Handles the view model's "Done" message. It takes the view model's groups, reloads both
        /// lists from application properties and rebuilds the display; the sender and message text
        /// are unused.
        /// </summary>
        private void PopulatePlaceList(PlaceFilterViewModel placeFilterViewModel, string newMessage)
        {
            try
            {
                if(_oModel==null)
                    _oModel = new PlaceFilterViewModel();
                _allGroups = _oModel.PlaceList;
                _placeList = JsonConvert.DeserializeObject<List<Place>>(Convert.ToString(Properties.GetApplicationProperty("Places", false)));
                _infraList = JsonConvert.DeserializeObject<List<InfrastructureDetails>>(Convert.ToString(Properties.GetApplicationProperty("Infrastructures", false)));
                // Only on the first load is each place's visibility reset to whether its id is in
                // PlaceListFromBRIRITRO, when that list was fetched. Later reloads keep whatever the
                // user has toggled since.
                if (_isInitialLoading)
                {
                    foreach (var x in _placeList)
                    {
                        x.IsShow = _oModel.PlaceListFromBRIRITRO?.Contains(x.Id) ?? x.IsShow;
                    }
                    _isInitialLoading = false;
                }
                UpdateListContent();
                BookingListPage bookingList = Navigation.NavigationStack[0] as BookingListPage;
                if (bookingList != null)
                    bookingList.IsOnlyRefreshList = true;
            }
            catch (Exception e)
            {
                e.Message.ToString();
            }
        }

        /// <summary>
        /// Handles a place cell toggle sent as "placeId|flag". For example, "A12|x", where x is not
        /// the string of (int)Number.One, hides place A12. A message without '|' throws on index 1
        /// and is swallowed, leaving everything unchanged.
        /// </summary>
        private void UpdateStatus(PlaceFastCell placeFastCell, string newStatus)
        {
            try {
                string placeId = newStatus.Split('|')[0];
                string infraId = null;
                if (newStatus.Split('|')[1] == Convert.ToString((int)Number.One))
                {
                    var place = _placeList.Where(p => p.Id == placeId);
                    foreach (var item in place)
                    {
                        item.IsShow = true;
                    }

                }
                else
                {
                    var place = _placeList.Where(p => p.Id == placeId);
                    foreach (var item in place)
                    {
                        item.IsShow = false;
                        infraId = item.InfraId;
                    }
                }
                
                Properties.SetApplicationProperty("Places", JsonConvert.SerializeObject(_placeList), false);
                // The groups are rebuilt through the view model command rather than by calling
                // UpdateListContent directly.
                _oModel.GroupRefreshList.Execute(null);
            }
            catch (Exception e)
            {
                e.Message.ToString();

            }


        }
        /// <summary>
        /// Uses the same "id|flag" format with an infrastructure id. The flag applies to that
        /// infrastructure and cascades to every place whose InfraId matches, so hiding an
        /// infrastructure hides all its places.
        /// </summary>
        private void UpdateInfraStatus(InfraFastCell placeFastCell, string newStatus)
        {
            try
            {
                string infraId = newStatus.Split('|')[0];
                if (newStatus.Split('|')[1] == Convert.ToString((int)Number.One))
                {
                    var infra = _infraList.Where(p => p.Id == infraId);
                    foreach (var item in infra)
                    {
                        item.IsShow = true;
                    }

                    var place = _placeList.Where(p => p.InfraId == infraId);
                    foreach (var item in place)
                    {
                        item.IsShow = true;
                    }

                }
                else
                {
                    var infra = _infraList.Where(p => p.Id == infraId);
                    foreach (var item in infra)
                    {
                        item.IsShow = false;
                    }

                    var place = _placeList.Where(p => p.InfraId == infraId);
                    foreach (var item in place)
                    {
                        item.IsShow = false;
                    }
                }

                Properties.SetApplicationProperty("Infrastructures", JsonConvert.SerializeObject(_infraList), false);
                Properties.SetApplicationProperty("Places", JsonConvert.SerializeObject(_placeList), false);
                _oModel.GroupRefreshList.Execute(null);
            }
            catch (Exception e)
            {
                e.Message.ToString();

            }
           

        }
        /// <summary>
        /// Finds the tapped header's position in _expandedGroups and uses it as an index into
        /// _allGroups, which works because both lists share one order. The tap is ignored before
        /// any group is displayed and when the header is not found (index -1).
        /// </summary>
        void HeaderTapped(InfraFastCell placeFastCell, PlaceFilterViewModel.GroupListPlaces child)
        {

            if (_expandedGroups.Count > 0)
            {
                int index = _expandedGroups.IndexOf(child);
                if (index < 0 || index > _expandedGroups.Count())
                    return;
                _allGroups[index].Expanded = !_allGroups[index].Expanded;
                UpdateListContent();
            }
        }

        /// <summary>
        /// Rebuilds _expandedGroups from _allGroups. Each group gets a fresh header carrying its
        /// infrastructure and Expanded state, and only expanded groups receive their places, so a
        /// collapsed group shows as a header alone.
        /// </summary>
        private void UpdateListContent()
        {
            try
            {
                _expandedGroups = new ObservableCollection<PlaceFilterViewModel.GroupListPlaces>();
                foreach (PlaceFilterViewModel.GroupListPlaces group in _allGroups)
                {
                    var newGroupPlace = new PlaceFilterViewModel.GroupListPlaces(group.InfraDetails, group.Expanded);
                    // An infrastructure counts as shown when any of its places is shown. For
                    // example, one shown place out of three marks it shown, and an empty group
                    // marks it hidden. If no _infraList entry has the id, Find returns null, the
                    // assignment throws and ItemsSource stays unchanged.
                    newGroupPlace.InfraDetails.IsShow = group.Any(p => p.IsShow);
                    _infraList.Find(p => p.Id == newGroupPlace.InfraDetails.Id).IsShow = newGroupPlace.InfraDetails.IsShow;
                    if (group.Expanded)
                    {
                        foreach (Place place in group)
                        {
                            newGroupPlace.Add(place);
                        }
                    }
                    _expandedGroups.Add(newGroupPlace);
                }
                // Persists the derived infrastructure flags so the stored values match what the
                // list is about to show.
                Properties.SetApplicationProperty("Infrastructures", JsonConvert.SerializeObject(_infraList), false);
                Properties.SetApplicationProperty("Places", JsonConvert.SerializeObject(_placeList), false);
                // Assigning a new collection replaces the whole list rather than updating it in
                // place.
                listPlace.ItemsSource = _expandedGroups;
            }
            catch (Exception e)
            {
                e.Message.ToString();
            }

        }
    }
}
