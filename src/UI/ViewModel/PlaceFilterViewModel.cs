/*
 * Builds the place filter list: places kept in application properties are grouped under their
 * infrastructure, and the user's checked places are sent back to the server. The constructor
 * starts GroupPlaces. On a worker thread it first refreshes the stored "Infrastructures" and
 * "Places" JSON from the server (GetInfraList, then StoreInfraData and StorePlaceData) and fetches
 * the employee's saved place ids (GetPlaceList), and only then reads storage back to build
 * PlaceList. RefreshData regroups from storage alone and keeps each group's Expanded state, while
 * SavePlaces posts the ids of stored places marked IsShow. Storage is the state these steps share,
 * so the store calls must finish before any grouping reads it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Booking;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Infrastructure;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager;
using BELLERA.BRIRITRO.TaskFlow.UI.View;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BELLERA.BRIRITRO.TaskFlow.UI.ViewModel
{
    public class PlaceFilterViewModel : BaseViewModel
    {

        /// <summary>
        /// Groups bound to the view; GroupPlaces and RefreshData replace the whole collection
        /// rather than editing it in place.
        /// </summary>
        ObservableCollection<GroupListPlaces> _placeList;

		List<InfrastructureDetails> _infraList;
		/// <summary>
		/// Place ids the server has saved for the employee; it stays null until GetPlaceList gets a
		/// successful response, and that null is what makes GroupPlaces keep the stored IsShow.
		/// </summary>
		List<string> _placeListFromBRIRITRO;
		/// <summary>
		/// Counts save retries for the life of this view model; nothing here resets it, so across
		/// all saves at most three retries are made.
		/// </summary>
		int _apiCallAttempt = 0;

        /// <summary>
        /// Constructor
        /// </summary>
        public PlaceFilterViewModel()
        {
            // Initialize Commands
            GroupRefreshList = new Command(RefreshData);
            // Task.Run moves the blocking HTTP call of SavePlaces off the calling thread; the task
            // is not awaited, so errors are handled only inside SavePlaces.
            SavePlaceCommand = new Command(() => Task.Run(SavePlaces));
            // Not awaited: the constructor returns before the list is built, and the view learns
            // of completion from the "Done" message.
            GroupPlaces();
        }

        public List<string> PlaceListFromBRIRITRO
        {
            get
            {
                // Returns a fresh empty list while nothing was fetched, so callers never get null;
                // adding to that list changes nothing here.
                return _placeListFromBRIRITRO == null ? new List<string>() : _placeListFromBRIRITRO;
            }
        }
        
        /// <summary>
        /// Refreshes the grouped place list.
        /// </summary>
        public ICommand GroupRefreshList { get; set; }

        public ICommand SavePlaceCommand { get; set; }

        /// <summary>
        /// Gets or sets the place list.
        /// </summary>
        /// <value>The place list.</value>
        public ObservableCollection<GroupListPlaces> PlaceList
        {
            get { return _placeList; }
            set
            {
                _placeList = value;
                OnPropertyChanged(nameof(PlaceList));
            }
        }
		
		public List<InfrastructureDetails> InfraList
        {
            get { return _infraList; }
            set
            {
                _infraList = value;
                OnPropertyChanged(nameof(InfraList));
            }
        }
		
        /// <summary>
        /// async void, so callers can't await it; success and failure both end by hiding the loader
        /// and sending "Done".
        /// </summary>
        public async void GroupPlaces()
        {
            try
            {
                var groupList = new ObservableCollection<GroupListPlaces>();
                // The loader is hidden on success, and in the catch on failure.
                Common.DisplayLoader(true);
                await Task.Run(() =>
                {
                    // Order matters: this call rewrites the stored JSON that is read back below.
                    // Both calls catch their own errors, so a failed fetch falls through to
                    // whatever was stored before.
                    GetInfraList();
					GetPlaceList();
				    var addedInfraList = new List<InfrastructureDetails>();
						var infraList = JsonConvert.DeserializeObject<List<InfrastructureDetails>>(Convert.ToString(Properties.GetApplicationProperty("Infrastructures", false)));
					    var placeList = JsonConvert.DeserializeObject<List<Place>>(Convert.ToString(Properties.GetApplicationProperty("Places", false)));
					    // When the server's saved place ids could not be fetched (the call failed or
					    // there was no network), the stored places are grouped with their stored
					    // choice.
					    if (placeList != null)
                    {
                        foreach (var place in placeList)
						{
							// FirstOrDefault returns the same instance for every place of one
							// infrastructure, so the Contains check gives each infrastructure one
							// group, in the order its first place appears in storage
							// (StorePlaceData writes places sorted by infrastructure Name).
							InfrastructureDetails infra = infraList.FirstOrDefault(p => p.Id == place.InfraId);
							if (!addedInfraList.Contains(infra))
							{
								addedInfraList.Add(infra);
								GroupListPlaces groupListPlaces = new GroupListPlaces(infra);
								// Example: stored places A1, B1, A2 build group A with A1 and A2
								// on the first pass, then group B; A2 adds nothing at the outer
								// loop because A is already added.
								List<Place> placedata = placeList.Where(p => p.InfraId == infra.Id).ToList();
								foreach (var data in placedata)
								{
									// A place is checked only if the server's saved id list
									// contains it. This replaces the IsShow value that was stored
									// on the device, when that list was fetched.
									data.IsShow = _placeListFromBRIRITRO?.Contains(data.Id) ?? data.IsShow;
									groupListPlaces.Add(data);
								}
								groupList.Add(groupListPlaces);
							}
                        }
                    }
					// Set inside the worker task, so its change notification is raised off the
					// calling thread.
					InfraList = addedInfraList;
				});
                PlaceList = groupList;
                MessagingCenter.Send(this, "Done",string.Empty);
                Common.DisplayLoader(false);
            }
            catch (Exception ex)
            {
                // The exception is only read, not logged or shown; the view still gets "Done" so
                // it can stop waiting.
                var error = ex.Message;
                Common.DisplayLoader(false);
                MessagingCenter.Send(this, "Done", string.Empty);
            }
        }

        /// <summary>
        /// Unlike GroupPlaces, calls no server and applies no server ids: IsShow comes straight
        /// from storage.
        /// </summary>
        public void RefreshData()
        {
            try
            {
                var groupList = new ObservableCollection<GroupListPlaces>();
				
					var addedInfraList = new List<InfrastructureDetails>();
					var infraList = JsonConvert.DeserializeObject<List<InfrastructureDetails>>(Convert.ToString(Properties.GetApplicationProperty("Infrastructures", false)));
				    var placeList = JsonConvert.DeserializeObject<List<Place>>(Convert.ToString(Properties.GetApplicationProperty("Places", false)));
                    // If PlaceList or the stored places are null, for example before GroupPlaces
                    // has finished, the loop throws and the catch leaves both lists unchanged.
                    foreach (var place in placeList)
                    {
                        InfrastructureDetails infra = infraList.FirstOrDefault(p => p.Id == place.InfraId);
                        if (!addedInfraList.Contains(infra))
                        {
                            addedInfraList.Add(infra);
                            // Only infrastructures that already have a group in the current
                            // PlaceList are kept, with their Expanded value; a new infrastructure
                            // in storage gets no group until GroupPlaces runs again, though it is
                            // still added to InfraList.
                            GroupListPlaces groupListPlaces = null;
							foreach (var group in PlaceList)
							{
                                 if(group.InfraDetails.Id == infra.Id)
								{
									groupListPlaces = new GroupListPlaces(infra, group.Expanded);
								}
							}

                            if(groupListPlaces != null)
						{
							List<Place> placedata = placeList.Where(p => p.InfraId == infra.Id).ToList();
							foreach (var data in placedata)
							{
								groupListPlaces.Add(data);
							}
							groupList.Add(groupListPlaces);
						}
                    }
                }
					InfraList = addedInfraList;
                PlaceList = groupList;
                // Sent only on success; unlike GroupPlaces, a failure here sends nothing.
                MessagingCenter.Send(this, "Done", string.Empty);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
            }
        }
        private void GetPlaceList()
        {
            // Without network the field keeps its previous value, which is null on first load.
            if (Common.IsNetworkAvailable())
            {
                try
                {
                    // The employee id is passed as null when no employee is set.
                    var response = ServiceManager.GetInstance().HttpRequest<PlaceListResponse>(SoapMethod.GetPlaceSettings, null, HttpMethod.GET, View.App.Employee?.EmployeeId);

                    // A failed or null response leaves any earlier fetched ids in place.
                    if (response != null && response.Result)
                    {
						_placeListFromBRIRITRO = response.PlaceIds;
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.Log("Error in SetNotificationPreferencesAsync : ", ex);
                }
            }
        }

        private void GetInfraList()
        {
            
                try
                {
                    // There is no network check here. If the call throws, neither store method
                    // runs; if it returns null, each store method fails inside its own catch.
                    // Either way storage keeps its earlier JSON.
                    InfrastructureListResponse response = ServiceManager.GetInstance().HttpRequest<InfrastructureListResponse>(SoapMethod.GetInfrastructureList, null, HttpMethod.GET, null);
                    // Infrastructures first, then places; each writes its own property key.
                    StoreInfraData(response);
                    StorePlaceData(response);
                }
                catch (Exception ex)
                {
                    Logger.Log("Error in SwitchShowBooking_OnPropertyChanged : ", ex);
                }
            
        }

        private void StoreInfraData(InfrastructureListResponse response)
        {
            {
                try
                {
				
                    var infrastructureList = new List<InfrastructureDetails>();
                    var existingInfraData = JsonConvert.DeserializeObject<List<InfrastructureDetails>>(Convert.ToString(Properties.GetApplicationProperty("Infrastructures", false)));

                    // First run: every infrastructure starts shown.
                    if (existingInfraData == null)
                    {
                        infrastructureList = response.Infrastructures.ToList();
                        foreach (InfrastructureDetails InfrastructureDetails in infrastructureList)
                        {
                            InfrastructureDetails.IsShow = true;
                        }
                    }
                    else
                    {
                     
                        foreach (InfrastructureDetails infrastructure in response.Infrastructures.ToList())
                        {
                           
                            // A known Id keeps the user's stored IsShow and a new Id starts shown;
                            // infrastructures missing from the response are dropped from storage.
                            // Example: stored {1: hidden} and a response with 1 and 2 give {1:
                            // hidden, 2: shown}. Duplicate stored Ids make Single throw, and the
                            // catch skips the save.
                            if (existingInfraData.Any(i => i.Id == infrastructure.Id))
                            {
                                infrastructure.IsShow = (existingInfraData == null || existingInfraData.All(p => p.Id != infrastructure.Id))
                                    ? true
                                    : existingInfraData.Single(p => p.Id == infrastructure.Id).IsShow;
                            }
                            else
                            {
                                infrastructure.IsShow = true;
                            }

                            infrastructureList.Add(infrastructure);
                        }
                    }

                    // An empty response never overwrites the stored list.
                    if (infrastructureList.Any())
                    {
                        Properties.SetApplicationProperty("Infrastructures",
                            JsonConvert.SerializeObject(infrastructureList), false);

                        }
                    
                }               
                catch (Exception ex)
                {
                    var err = ex.Message;
                }
            }
        }

        private void StorePlaceData(InfrastructureListResponse response)
        {
            {
                try
                {
                    var placeList = new List<Place>();
                    var placeData = JsonConvert.DeserializeObject<List<Place>>(Convert.ToString(Properties.GetApplicationProperty("Places", false)));

                    // Sorting by Name here sets the group order GroupPlaces later shows.
                    foreach (InfrastructureDetails infrastructure in response.Infrastructures.ToList().OrderBy(i=>i.Name))
                    {
                       
                        foreach (var place in infrastructure.Places)
                        {
                           
                            // GroupPlaces and RefreshData group by this InfraId; InfraName takes
                            // the Description, not the Name.
                            place.InfraId = infrastructure.Id;
                            place.InfraName = infrastructure.Description;

                            // Same rule as for infrastructures, by place Id: a stored place 7 that
                            // is hidden stays hidden, and a place not in storage starts shown. A
                            // duplicate stored Id makes Single throw, and nothing is saved.
                            place.IsShow = (placeData == null || placeData.All(p => p.Id != place.Id))
                                ? true
                                : placeData.Single(p => p.Id == place.Id).IsShow;

                            placeList.Add(place);
                        }
                    }

                    // Written only when at least one place came back; the key is cleared first,
                    // then set to the new JSON.
                    if (placeList.Any())
                    {
                        Properties.SetApplicationProperty("Places", null, false);
                        Properties.SetApplicationProperty("Places", JsonConvert.SerializeObject(placeList), false);
                    }
                }
                catch (Exception ex)
                {
                    var err = ex.Message;
                }
            }
        }

        /// <summary>
        /// Sends the ids of all stored places marked IsShow as the user's choice. It needs
        /// View.App.Employee to be set; a failure is told to the user.
        /// </summary>
        void SavePlaces()
        {
            try
            {
                // A null stored list makes Where throw, which ends in the toast.
                var placeList = JsonConvert.DeserializeObject<List<Place>>(Convert.ToString(Properties.GetApplicationProperty("Places", false)));
                var placeIdlist = placeList.Where(place => place.IsShow).Select(place => place.Id).ToList();
   
                var request = new SaveUserPlaceSettingsRequest()
                {
                    EmployeeId = View.App.Employee.EmployeeId,
                    PlaceIds = placeIdlist
                };

                var response = ServiceManager.GetInstance().HttpRequest<CommonResponse>(SoapMethod.SavePlaceSettings, request, HttpMethod.POST, null);

                // A null response is neither retried nor reported; only an explicit failure
                // triggers a retry.
                if (response != null && !response.Success)
                {
                    if (_apiCallAttempt < 3)
                    {
                        _apiCallAttempt++;
                        // The retry runs as a new background task and is not awaited; the shared
                        // counter caps retries at three.
                        Task.Run(() => SavePlaces());
                    }
                }
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                Common.ShowToast(AppResource.ServiceIsNotAvailable, 2);
            }
        }

        /// <summary>
        /// Class for storing collection with expanded property and its heading details.
        /// </summary>
        public class GroupListPlaces : ObservableCollection<Place>
        {
            /// <summary>
            /// Gets infrastructureDetails.
            /// </summary>
            public InfrastructureDetails InfraDetails { get; }

            /// <summary>
            /// Gets or sets expanded.
            /// </summary>
            public bool Expanded { get; set; }

            /// <summary>
            /// Initializes a new instance of the <see cref="GroupListPlaces"/> class.
            /// </summary>
            /// <param name="infrastructureDetails">Object details</param>
            /// <param name="expanded">Expanded</param>
            public GroupListPlaces(InfrastructureDetails infrastructureDetails, bool expanded = false)
            {
                // RefreshData passes the old group's Expanded here so a refresh keeps open groups
                // open; new groups start collapsed.
                this.InfraDetails = infrastructureDetails;
                this.Expanded = expanded;
            }
        }
    }    
}
