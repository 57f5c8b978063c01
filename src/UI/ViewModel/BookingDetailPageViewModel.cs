/*
 * Loads one booking's details from the service and lets the page add a comment or change the
 * participant count. The constructor starts the load at once using the booking id held in a static
 * field. Every service call runs through ServiceManager on a worker thread with the shared loader
 * shown. Results reach the page only as messages. On success, neither the load nor the comment
 * save hides the loader here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Booking;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingComment;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingDetails;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingsSaveComment;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using BELLERA.BRIRITRO.TaskFlow.UI.View;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.ViewModel
{
    /// <summary>
    /// View model of BookingDetailPage. The page's XAML creates it, so the booking id comes in
    /// through SetBookingID before the page builds it; the page is told of loaded data by the
    /// messages "BookingData" (articles), "Done" (comments, tasks and rentals), "Error" and
    /// "UpdatedParticipant".
    /// </summary>
    public class BookingDetailPageViewModel : BaseViewModel
    {
        #region Properties
        /// <summary>
        /// Static, so one value is shared by all instances and outlives them. SetBookingID must run
        /// before construction, because the constructor reads it, and the value stays set
        /// afterwards.
        /// </summary>
        private static string _bookingId;

        private BookingDetail _bookingDetail;

        private string _commentText;

        public BookingDetail BookingDetail
        {
            get { return _bookingDetail; }
            set
            {
                _bookingDetail = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Text of the new comment typed on the page.
        /// </summary>
        public string CommentText
        {
            get { return _commentText; }
            set
            {
                _commentText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The participant count can be edited only by employees allowed to do so.
        /// </summary>
        public bool CanUpdateParticipantCount
        {
            // A null employee, e.g. before login, means no editing.
            get { return App.Employee != null && App.Employee.TaskflowUpdateParticipantCount; }
        }

        public ICommand BookingDetails { get; }

        public ICommand UpdateParticipantCommand { get; }

        public ICommand SaveCommentCommand { get; }
        #endregion

        #region Constructors
        public BookingDetailPageViewModel()
        {
            // The command reruns the full load, so a refresh replaces BookingDetail entirely.
            BookingDetails = new Command(GetBookingDetails);
            UpdateParticipantCommand = new Command<int>(UpdateParticipant);
            SaveCommentCommand = new Command(SaveComment);
            // async void: the call returns at its first await, and exceptions are handled inside
            // the method's own try.
            GetBookingDetails();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets the booking the next created view model loads.
        /// </summary>
        public static void SetBookingID(string bookingId)
        {
            _bookingId = bookingId;
        }

        /// <summary>
        /// Loads the booking with its comments, linked tasks and rentals.
        /// </summary>
        private async void GetBookingDetails()
        {
            // When offline, no message is sent, so the page gets neither "Error" nor "Done".
            if (!Common.IsNetworkAvailable())
            {
                Common.DisplayLoader(false);
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            Common.DisplayLoader(true);
            try
            {
                var request = new BookingDetailRequest { ReservationId = _bookingId };
                // HttpRequest is synchronous, so it is wrapped in Task.Run to keep it off the UI
                // thread.
                var response = await Task.Run(() => DataAccess.ServiceManager.ServiceManager.GetInstance().HttpRequest<BookingDetailResponse>(SoapMethod.GetBookingDetail, request, HttpMethod.GET));
                // A null response, a null list and an empty list all end in "Error", which carries
                // the requested id.
                if (response?.Reservations == null || !response.Reservations.Any())
                {
                    Common.DisplayLoader(false);
                    MessagingCenter.Send(this, "Error", _bookingId);
                    return;
                }

                // Only the first reservation is used if the service returns several.
                BookingDetail = response.Reservations[0];

                // Both messages carry an empty string; "BookingData" always goes first.
                MessagingCenter.Send(this, "BookingData", string.Empty);
                MessagingCenter.Send(this, "Done", string.Empty);
            }
            catch (Exception e)
            {
                // An exception, such as a failed request, is logged and hides the loader; no
                // message reaches the page.
                Logger.Log("Error in GetBookingDetails : ", e);
                Common.DisplayLoader(false);
            }
        }

        /// <summary>
        /// Comments of the booking, reloaded after a new one is saved.
        /// </summary>
        private IList<BookingCommentDetail> GetComments(string reservationId)
        {
            var request = new BookingCommentRequest { ReservationId = reservationId };
            // Synchronous call; SaveComment runs it through Task.Run.
            var response = DataAccess.ServiceManager.ServiceManager.GetInstance().HttpRequest<BookingCommentResponse>(SoapMethod.GetBookingComments, request, HttpMethod.GET);
            // A null response or list becomes an empty list, so CommentList is never set to null
            // from here.
            return response?.ReservationAttachments ?? new List<BookingCommentDetail>();
        }

        /// <summary>
        /// Saves the typed comment, then reloads the comments; the page scrolls to them.
        /// </summary>
        private async void SaveComment()
        {
            // Blank or whitespace-only text, or a booking not yet loaded, returns without any
            // feedback.
            if (string.IsNullOrWhiteSpace(CommentText) || BookingDetail == null)
                return;
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            Common.DisplayLoader(true);
            try
            {
                // The text is trimmed before sending, e.g. "  ok " is sent as "ok".
                var request = new BookingSaveCommentRequest
                {
                    ReservationId = BookingDetail.Id,
                    Comment = CommentText.Trim(),
                    EmployeeId = App.Employee.EmployeeId
                };
                var response = await Task.Run(() => DataAccess.ServiceManager.ServiceManager.GetInstance().HttpRequest<BookingSaveCommentResponse>(SoapMethod.SaveBookingComment, request, HttpMethod.POST));
                // A missing validation result counts as the service being unavailable; an invalid
                // one shows the service's own message.
                if (response?.ValidationResult == null)
                {
                    Common.DisplayLoader(false);
                    Common.ShowToast(AppResource.ServiceIsNotAvailable, 2);
                    return;
                }
                if (!response.ValidationResult.IsValid)
                {
                    Common.DisplayLoader(false);
                    Common.ShowToast(response.ValidationResult.Message, 2);
                    return;
                }

                // The box is cleared only after a valid save, so a rejected comment stays in the
                // box for another try.
                CommentText = string.Empty;
                // The whole list is fetched again rather than appending locally, so the server's
                // order and ids are used.
                BookingDetail.CommentList = await Task.Run(() => GetComments(BookingDetail.Id));
                // The BookingDetail reference itself did not change, so its change notice is
                // raised by hand for bindings to re-read it.
                OnPropertyChanged(nameof(BookingDetail));
                // The payload is the new attachment's id when the service returns one, and
                // otherwise the booking id.
                MessagingCenter.Send(this, "Done", response.ValidationResult.ReservationAttachment?.Id ?? BookingDetail.Id);
            }
            catch (Exception e)
            {
                Logger.Log("Error in SaveComment : ", e);
                Common.DisplayLoader(false);
            }
        }

        /// <summary>
        /// Sends the new number of participants of the booking.
        /// </summary>
        private async void UpdateParticipant(int participantCount)
        {
            // Ignored until a booking is loaded; no loader is shown in that case.
            if (BookingDetail == null)
                return;
            Common.DisplayLoader(true);
            try
            {
                var request = new UpdateBookingParticipantBody
                {
                    Id = BookingDetail.Id,
                    NumberOfParticipants = participantCount,
                    EmployeeId = App.Employee.EmployeeId
                };
                var response = await Task.Run(() => DataAccess.ServiceManager.ServiceManager.GetInstance().HttpRequest<CommonResponse>(SoapMethod.UpdateBookingParticipant, request, HttpMethod.PUT));
                // The loader is hidden before the result is checked, so both outcomes below leave
                // it hidden.
                Common.DisplayLoader(false);
                if (response == null || !response.Success)
                {
                    // Shows the service's message when there is one, and otherwise the generic
                    // unavailable text.
                    Common.ShowToast(response?.Message ?? AppResource.ServiceIsNotAvailable, 2);
                    return;
                }

                // The local count changes only after the service accepts it, and then the page is
                // told to re-read it.
                BookingDetail.ParticipantsCount = participantCount;
                MessagingCenter.Send(this, "UpdatedParticipant", true);
            }
            catch (Exception e)
            {
                Logger.Log("Error in UpdateParticipant : ", e);
                Common.DisplayLoader(false);
            }
        }
        #endregion
    }
}
