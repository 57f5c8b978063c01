/*
 * Holds the booked participants of one Day, loaded from the service and sorted by name, and
 * exposes commands to reload them, toggle one participant's presence, mark everyone, match a
 * scanned card, search by name and filter by attendance. Search, filter and reload do not hand the
 * list to the view through a binding alone; they send the resulting collection over
 * MessagingCenter as "SearchedParticipants" (or "NoParticipants") and set IsListEmpty. Single
 * presence changes update the local item and send a count message, while mark-all reloads the
 * whole list. _dayParticipants stays null until a load succeeds, and scan, search and filter all
 * read it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Activities;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Participant;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager;
using BELLERA.BRIRITRO.TaskFlow;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.ViewModel
{
    public class ParticipantListPageViewModel : BaseViewModel
    {
        public ICommand FetchParticipantCommand;
        public ICommand UpdateParticipantPresentCommand;
        public ICommand SearchParticipant;
        public ICommand FilterParticipants;
        public ICommand MarkAllParticipantCommand;
        public ICommand ScanParticiapntCommand;
        /// <summary>
        /// The day whose Id goes into every request this class sends.
        /// </summary>
        private Day _dayData;
        private ObservableCollection<ActivityDayParticipant> _dayParticipants;
        /// <summary>
        /// Set to true while a load runs and false after it; setting it raises no change
        /// notification.
        /// </summary>
        public bool IsListRefresh { get; set; }

        public bool IsListVisible
        {
            get
            {
                return !IsListEmpty;
            }
        }

        /// <summary>
        /// The setter notifies only IsListVisible, which is why callers raise "IsListEmpty"
        /// themselves right after assigning it.
        /// </summary>
        public bool IsListEmpty
        {
            get
            {
                return _isListEmpty;
            }
            set
            {
                _isListEmpty = value;
                OnPropertyChanged("IsListVisible");
            }
        }

        private bool _isListEmpty = false;

        /// <summary>
        /// Only wires the commands; nothing is loaded here, so FetchParticipantCommand has to run
        /// before the list has content.
        /// </summary>
        public ParticipantListPageViewModel(Day dayData)
        {
            _dayData = dayData;
            FetchParticipantCommand = new Command(GetParticpantList);
            UpdateParticipantPresentCommand = new Command<ActivityDayParticipant>(UpdateParticipantPresence);
            SearchParticipant = new Command<string>(SearchParticipants);
            FilterParticipants = new Command<ParticipantSorting>(FilterData);
            MarkAllParticipantCommand = new Command<bool>(MarkAllParticipant);
            ScanParticiapntCommand = new Command<Card>(OnScanCard);
        }

        /// <summary>
        /// Matches on the PersonId of the card's first PersonCards entry. An absent participant is
        /// marked present, a present one gets the AlreadyPresent toast, and no match gets
        /// NoPartipantFound; a null card is ignored without a message.
        /// </summary>
        public void OnScanCard(Card card)
        {
            if (card != null)
            {
                var personId = card.PersonCards[0].PersonId;
                // Copies the collection into a List so that List.Find can be used for the lookup.
                var participantsList = new List<ActivityDayParticipant>(_dayParticipants);
                ActivityDayParticipant participant = participantsList.Find(p => p.EntryParticipant.PersonId == personId);
                if (participant != null)
                {
                    if (!participant.Attendance)
                    {
                        UpdateParticipantPresence(participant, true);
                    }
                    else
                    {
                        Common.ShowToast(AppResource.AlreadyPresent, 4);
                    }
                }
                else
                {
                    Common.ShowToast(AppResource.NoPartipantFound, 2);
                }
            }
        }

        public ObservableCollection<ActivityDayParticipant> DayParticipants
        {
            get
            {
                return _dayParticipants;
            }
            set
            {
                _dayParticipants = value;
                OnPropertyChanged("DayParticipants");
            }
        }

        /// <summary>
        /// Calls the service on the calling thread (no Task.Run) and asks only for booked
        /// participants of the day. A null response shows a toast and leaves the current list as it
        /// was. On success the list is replaced, broadcast as "SearchedParticipants" and
        /// IsListEmpty is set. Exceptions are written to the console, and the finally block always
        /// clears IsListRefresh and hides the loader.
        /// </summary>
        private void GetParticpantList()
        {
            IsListRefresh = true;
            Common.DisplayLoader(true);
            try
            {
                var request = new GetActivityDayParticipantsRequest
                {
                    ActiveDayId = _dayData.Id,
                    Booked = true
                };
                var response = ServiceManager.GetInstance().HttpRequest<GetActivityDayParticipantsResponse>(SoapMethod.GetParticpantList, request, HttpMethod.GET, null);
                if (response == null)
                {
                    Common.ShowToast(AppResource.ServiceIsNotAvailable, 2);
                }
                else
                {
                    IsListRefresh = false;
                    // Sorts ascending by ParticipantName, so search and filter results keep this
                    // order.
                    var participants = response.Result.ActivityDayParticipants.OrderBy(m => m.ParticipantName).ToList();
                    DayParticipants = new ObservableCollection<ActivityDayParticipant>(participants);
                    OnPropertyChanged("DayParticipants");
                    MessagingCenter.Send(this, "SearchedParticipants", DayParticipants);
                    IsListEmpty = DayParticipants.Count == 0;
                    OnPropertyChanged("IsListEmpty");
                }

            }
            catch (Exception)
            {
                System.Console.WriteLine("Exception in GetParticpantList");
            }
            finally
            {
                IsListRefresh = false;
                Common.DisplayLoader(false);
            }
        }

        /// <summary>
        /// Entry point for the command: it requests the opposite of the current state, so a
        /// participant with Attendance true is sent with Present false.
        /// </summary>
        private void UpdateParticipantPresence(ActivityDayParticipant participant)
        {
            UpdateParticipantPresence(participant, !participant.Attendance);
        }

        /// <summary>
        /// The network check runs before the null check, so an offline device shows NoInternet even
        /// for a null participant. The request names the day, the entry participant and the
        /// participant's day record.
        /// </summary>
        private async void UpdateParticipantPresence(ActivityDayParticipant participant, bool isPresent)
        {
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            if (participant != null)
            {
                Common.DisplayLoader(true);
                try
                {
                    var request = new UpdateParticipantPresenceRequest
                    {
                        ActivityDayId = _dayData.Id,
                        EntryParticipantId = participant.EntryParticipant.Id,
                        EntryParticipantActivityDayId = participant.Id,
                        Present = isPresent
                    };
                    var response =
                        await Task.Run(() => ServiceManager.GetInstance().HttpRequest<UpdateParticipantPresenceResponse>(SoapMethod.UpdateParticipantPresence, request, HttpMethod.POST, null));
                    if (response == null)
                    {
                        Common.ShowToast(AppResource.ServiceIsNotAvailable, 2);
                    }
                    else
                    {
                        // A missing ValidationResult is treated the same as no response; the early
                        // returns here still run the finally block, so the loader is hidden.
                        if (response.ValidationResult == null)
                        {
                            Common.ShowToast(AppResource.ServiceIsNotAvailable, 2);
                            return;
                        }
                        else if (!response.ValidationResult.IsValid)
                        {
                            Common.ShowToast(response.ValidationResult.Message, 3);
                            return;
                        }
                        else
                        {
                            // The local flag is toggled rather than set from isPresent, and the
                            // new value picks the message: true sends "UpdatePresentCount", false
                            // sends "UpdateAbsentCount", each with a count of 1.
                            participant.Attendance = !participant.Attendance;
                            MessagingCenter.Send(this, participant.Attendance ? "UpdatePresentCount" : "UpdateAbsentCount", 1);
                            // Writes the same value onto the item in DayParticipants that has the
                            // same Id, matched by Id rather than by reference.
                            DayParticipants.First(p => p.Id == participant.Id).Attendance = participant.Attendance;
                        }
                    }

                }
                catch (Exception)
                {
                    System.Console.WriteLine("Exception in GetParticpantList");
                }
                finally
                {
                    Common.DisplayLoader(false);
                }
            }
        }

        /// <summary>
        /// Sends the same request type with only the day and the target state and no participant
        /// ids. On a valid result it reloads the whole list instead of editing items, so the reload
        /// sends the refreshed collection out as "SearchedParticipants". GetParticpantList hides
        /// the loader in its own finally, and this method's finally hides it again.
        /// </summary>
        private async void MarkAllParticipant(bool present)
        {
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            Common.DisplayLoader(true);
            try
            {
                var request = new UpdateParticipantPresenceRequest
                {
                    ActivityDayId = _dayData.Id,
                    Present = present
                };
                var response =
                    await Task.Run(() => ServiceManager.GetInstance().HttpRequest<UpdateParticipantPresenceResponse>(SoapMethod.UpdateParticipantPresence, request, HttpMethod.POST, null));
                if (response == null)
                {
                    Common.ShowToast(AppResource.ServiceIsNotAvailable, 2);
                }
                else
                {
                    if (response.ValidationResult == null)
                    {
                        Common.ShowToast(AppResource.ServiceIsNotAvailable, 2);
                        return;
                    }
                    else if (!response.ValidationResult.IsValid)
                    {
                        Common.ShowToast(response.ValidationResult.Message, 3);
                        return;
                    }
                    else
                    {
                        GetParticpantList();
                    }
                }

            }
            catch (Exception)
            {
                System.Console.WriteLine("Exception in GetParticpantList");
            }
            finally
            {
                Common.DisplayLoader(false);
            }
        }

        /// <summary>
        /// Matches case-insensitive substrings of ParticipantName against DayParticipants; for
        /// example, "an" matches both "Anna" and "Dan". A null or empty pattern restores the full
        /// list.
        /// </summary>
        private void SearchParticipants(string pattern)
        {
            if (pattern != null && pattern.Length > 0)
            {
                ObservableCollection<ActivityDayParticipant> participants =
                    new ObservableCollection<ActivityDayParticipant>(DayParticipants.Where(p => p.ParticipantName.Contains(pattern, StringComparison.OrdinalIgnoreCase)));
                if (participants != null && participants.Count > 0)
                {
                    IsListEmpty = false;
                    MessagingCenter.Send(this, "SearchedParticipants", participants);
                }
                else
                {
                    // With no match, IsListEmpty becomes true and "NoParticipants" is sent with
                    // false instead of an empty collection.
                    IsListEmpty = true;
                    MessagingCenter.Send(this, "NoParticipants", false);
                }
                OnPropertyChanged("IsListEmpty");
            }
            else
            {
                IsListEmpty = false;
                MessagingCenter.Send(this, "SearchedParticipants", DayParticipants);
                OnPropertyChanged("IsListEmpty");
            }
        }

        /// <summary>
        /// Filters whatever Common.Clone returns for DayParticipants: All keeps every item, Present
        /// keeps those with Attendance true, Absent those with it false. The result is sent as
        /// "SearchedParticipants" even when empty, unlike search, and IsListEmpty reflects its
        /// count.
        /// </summary>
        private void FilterData(ParticipantSorting sorting)
        {
            var list = Common.Clone(DayParticipants);
            ObservableCollection<ActivityDayParticipant> participants = null;
            switch (sorting)
            {
                case ParticipantSorting.All:
                    {
                        participants = list;
                        break;
                    }
                case ParticipantSorting.Present:
                    {
                        participants = new ObservableCollection<ActivityDayParticipant>(list.Where(p => p.Attendance));
                        break;
                    }
                case ParticipantSorting.Absent:
                    {
                        participants = new ObservableCollection<ActivityDayParticipant>(list.Where(p => !p.Attendance));
                        break;
                    }
            }
            IsListEmpty = participants.Count == 0;
            MessagingCenter.Send(this, "SearchedParticipants", participants);
            OnPropertyChanged("IsListEmpty");
        }
    }
}
