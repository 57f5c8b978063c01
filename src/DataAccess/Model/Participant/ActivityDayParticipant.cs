/*
 * Maps a JSON participant record for an activity day and derives display strings for name, icons,
 * age and birth date from whichever nested participant object is present. Setting Attendance
 * raises a change notice for StateIcon, so bound views refresh the attendance icon.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Participant
{
    public class ActivityDayParticipant : INotifyPropertyChanged
    {
        private bool _isPresent = false;
        [JsonProperty("id")] public Guid Id { get; set; }
        /// <summary>
        /// Only StateIcon is announced here, not Attendance itself.
        /// </summary>
        [JsonProperty("attendance")] public bool Attendance { get { return _isPresent; } set { _isPresent = value; OnPropertyChanged(nameof(StateIcon)); } }
        [JsonProperty("entryParticipant")] public EntryParticipant EntryParticipant { get; set; }
        [JsonProperty("participantInfo")] public ParticipantInfo ParticipantInfo { get; set; }

        /// <summary>
        /// Uses EntryParticipant's PersonName when both exist, else ParticipantInfo's names, else
        /// null.
        /// </summary>
        public string ParticipantName => EntryParticipant != null&& EntryParticipant.PersonName!=null ? EntryParticipant.PersonName.First + " " + EntryParticipant.PersonName.Last : ParticipantInfo != null ? ParticipantInfo.FirstName + " " + ParticipantInfo.LastName : null;
        public string StateIcon => _isPresent ? "ic_attendence.png" : "ic_no_attendence.png";
        /// <summary>
        /// Gender 0 gives the male icon, 1 the female icon, and any other value the no-gender icon.
        /// </summary>
        public string GenderIcon => ParticipantInfo != null ? (ParticipantInfo.Gender == 0 ? "ic_male.png" : ParticipantInfo.Gender == 1 ? "ic_female.png" : "ic_no_gender.png") : null;
        public string ParticipantAge => ParticipantInfo != null ? ParticipantInfo.Age.ToString() + " yrs" : null;
        /// <summary>
        /// A default DateTimeOffset counts as no birth date and shows the Unknown resource text.
        /// </summary>
        public string ParticipantBDate => ParticipantInfo != null && ParticipantInfo.BirthDate != default(DateTimeOffset) ? ParticipantInfo.BirthDate.ToString("dd MMM yyyy") : AppResource.Unknown;
        /// <summary>
        /// An age of zero or below hides the age.
        /// </summary>
        public bool IsAgeVisible => ParticipantInfo != null && ParticipantInfo.Age > 0 ? true : false;
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        #endregion
    }
}
