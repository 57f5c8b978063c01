/*
 * Saves an edited task comment or booking comment back to the service under its existing Id. The
 * comment to edit arrives through two static slots, and setting one clears the other. The
 * constructor copies both slots into readonly fields, so an instance edits whichever comment was
 * set last. Each save runs on a worker thread with the loader shown for the request only. Once a
 * save starts, it always ends with an "UpdateComment" message saying whether it succeeded.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingComment;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingsSaveComment;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskComment;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskSaveComment;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager;
using BELLERA.BRIRITRO.TaskFlow.UI.View;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.ViewModel
{
    /// <summary>
    /// View model of EditCommentPage, created by its XAML. The comment being edited comes
    /// through SetAttachmentID (task comment) or SetComment (booking comment), which the page
    /// calls before InitializeComponent.
    /// </summary>
    public class EditCommentViewModel : BaseViewModel
    {
        /// <summary>
        /// Shared by every instance; a value stays until the next Set call replaces it.
        /// </summary>
        private static EmployeeTaskAttachment _staticAttachment;
        private static BookingCommentDetail _staticComment;
        private readonly EmployeeTaskAttachment _attachment;
        private readonly BookingCommentDetail _comment;
        private string _commentText;

        public ICommand UpdateCommentCommand { get; set; }
        public ICommand UpdateBookingCommentCommand { get; set; }

        public EditCommentViewModel()
        {
            // Copied at construction, so later Set calls do not affect an instance already
            // created.
            _attachment = _staticAttachment;
            _comment = _staticComment;
            // Both commands always exist, but the one for the other comment kind returns at once
            // because its field is null.
            UpdateCommentCommand = new Command(UpdateComment);
            UpdateBookingCommentCommand = new Command(UpdateBookingComment);
        }

        /// <summary>
        /// Selects a task comment and clears any booking comment.
        /// </summary>
        public static void SetAttachmentID(EmployeeTaskAttachment attachment)
        {
            _staticAttachment = attachment;
            _staticComment = null;
        }

        public static void SetComment(BookingCommentDetail comment)
        {
            _staticComment = comment;
            _staticAttachment = null;
        }

        public string CommentText
        {
            get { return _commentText; }
            set
            {
                _commentText = value;
                OnPropertyChanged(nameof(CommentText));
            }
        }

        #region ServiceCall

        private async void UpdateComment()
        {
            // An empty comment is not sent.
            if (_attachment == null || string.IsNullOrWhiteSpace(CommentText)) return;
            // Checked on the UI thread before any work starts; no message is sent when offline.
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            // Task.Run keeps the synchronous request off the UI thread.
            await Task.Run(() => SaveTaskComment());
        }

        /// <summary>
        /// Saves the edited task comment under its own Id; "UpdateComment" carries the result.
        /// </summary>
        private void SaveTaskComment()
        {
            Common.DisplayLoader(true);
            // Starts false, so an exception or a null response reports failure.
            bool isSaved = false;
            try
            {
                // Id, EmployeeTaskId and Description come from the original attachment, so only
                // the comment text changes.
                var request = new TaskSaveCommentRequest
                {
                    Id = _attachment.Id,
                    EmployeeTaskId = _attachment.EmployeeTaskId,
                    Description = _attachment.Description,
                    Comment = CommentText.Trim(),
                    EmployeeId = App.Employee.EmployeeId
                };
                var response = ServiceManager.GetInstance().HttpRequest<TaskSaveCommentResponse>(SoapMethod.SaveTaskComment, request, HttpMethod.POST);
                // Both a null response and a null ValidationResult count as not saved.
                isSaved = response?.ValidationResult != null && response.ValidationResult.IsValid;
            }
            catch (Exception ex)
            {
                Logger.Log("Error in edit task comment", ex);
            }
            finally
            {
                // In finally, so the loader hides before the result is reported, even after an
                // exception.
                Common.DisplayLoader(false);
            }
            // Outside the try, so the page hears back on success, rejection or exception alike.
            SendResult(isSaved);
        }

        private async void UpdateBookingComment()
        {
            // Same guard as the task path, applied to the booking comment.
            if (_comment == null || string.IsNullOrWhiteSpace(CommentText)) return;
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            await Task.Run(() => SaveBookingComment());
        }

        /// <summary>
        /// Saves the edited booking comment under its own Id; "UpdateComment" carries the result.
        /// </summary>
        private void SaveBookingComment()
        {
            Common.DisplayLoader(true);
            bool isSaved = false;
            try
            {
                // Keeps the comment's own Id and ReservationId, so the existing comment is
                // overwritten rather than a new one added.
                var request = new BookingSaveCommentRequest
                {
                    Id = _comment.Id,
                    ReservationId = _comment.ReservationId,
                    Description = _comment.Description,
                    Comment = CommentText.Trim(),
                    EmployeeId = App.Employee.EmployeeId
                };
                var response = ServiceManager.GetInstance().HttpRequest<BookingSaveCommentResponse>(SoapMethod.SaveBookingComment, request, HttpMethod.POST);
                isSaved = response?.ValidationResult != null && response.ValidationResult.IsValid;
            }
            catch (Exception ex)
            {
                Logger.Log("Error in edit booking comment", ex);
            }
            finally
            {
                Common.DisplayLoader(false);
            }
            SendResult(isSaved);
        }

        /// <summary>
        /// A failed save is told with a toast; the page closes either way.
        /// </summary>
        private void SendResult(bool isSaved)
        {
            // The toast can be raised from the worker thread that did the save.
            if (!isSaved)
            {
                Common.ShowToast(AppResource.ErrorWhenSavingComment, 2);
            }
            // The message goes out on the main thread because page handlers touch UI.
            Device.BeginInvokeOnMainThread(() => MessagingCenter.Send(this, "UpdateComment", isSaved));
        }

        #endregion
    }
}
