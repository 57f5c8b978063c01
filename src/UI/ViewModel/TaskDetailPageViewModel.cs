/*
 * Loads one task by a static id, lets the user comment on it, toggle its status or delete it, and
 * reports each outcome to the page through MessagingCenter. Each command checks the network on the
 * calling thread, then runs a blocking service method on a worker thread through Task.Run. Every
 * worker method shows the loader first and hides it in a finally block, so early returns and
 * exceptions also clear it. The result is sent as a message rather than returned: "Done", "Error"
 * or "TaskNotAccessible" after a load, "Done" with the comment text after a save, "Update" with
 * the new status, and "TaskDelete" with a bool. SetTaskID has to run before the view model is
 * built, because the first load reads the id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskComment;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskSaveComment;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager;
using BELLERA.BRIRITRO.TaskFlow.UI.View;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.ViewModel
{
    /// <summary>
    /// View model of TaskDetailPage, created by its XAML. The task id comes through SetTaskID,
    /// which the page calls before InitializeComponent.
    /// </summary>
    public class TaskDetailPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Static, so one id is shared by every instance; the next created view model loads
        /// whatever id was set last.
        /// </summary>
        private static string _taskId;
        private TaskDetails _taskDetail;
        private string _commentText;

        public ICommand TaskDetails { get; set; }
        public ICommand DeleteTaskCommand { get; set; }
        public ICommand SaveCommentCommand { get; set; }
        public ICommand UpdateStatusCommand { get; set; }

        /// <summary>
        /// The four commands are bound by the page, and each one starts a network call on a worker
        /// thread.
        /// </summary>
        public TaskDetailPageViewModel()
        {
            TaskDetails = new Command(GetTaskDetails);
            DeleteTaskCommand = new Command(DeleteTask);
            SaveCommentCommand = new Command(SaveComment);
            UpdateStatusCommand = new Command(UpdateStatus);
            // The first load starts once the page constructor has finished, so the page holds
            // this view model before the "Done" message arrives.
            Device.BeginInvokeOnMainThread(GetTaskDetails);
        }

        public static void SetTaskID(string id)
        {
            _taskId = id;
        }

        #region Properties

        /// <summary>
        /// The task currently shown; it stays null until a load succeeds, and the save, status and
        /// delete methods read it.
        /// </summary>
        public TaskDetails TaskDetail
        {
            get { return _taskDetail; }
            set
            {
                // BookingInfo is computed from TaskDetail, so it is raised here as well, or the
                // bound label would keep the old text.
                _taskDetail = value;
                OnPropertyChanged(nameof(TaskDetail));
                OnPropertyChanged(nameof(BookingInfo));
            }
        }

        /// <summary>
        /// The linked booking name for a booking task (Type 0), the rental number otherwise, or
        /// NoBookingFound when there is none.
        /// </summary>
        public string BookingInfo
        {
            get
            {
                // A null TaskDetail makes Type null, which is not 0, so RentalNo is read, is null,
                // and the result is NoBookingFound. Likewise a Type 0 task with a blank
                // BookingName gives NoBookingFound.
                var linkedName = TaskDetail?.Type == 0 ? TaskDetail?.BookingName : TaskDetail?.RentalNo;
                return string.IsNullOrWhiteSpace(linkedName) ? AppResource.NoBookingFound : linkedName;
            }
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

        #endregion

        #region ServiceCall

        private async void GetTaskDetails()
        {
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            // The service call blocks, so it runs off the UI thread; async void means any
            // exception stays inside GetTaskDetail's own handler.
            await Task.Run(() => GetTaskDetail());
        }

        /// <summary>
        /// Loads the task by its id, then its comments. "Error" means the task was not found or
        /// the call failed; "TaskNotAccessible" means the task is neither the user's own nor in a
        /// work group the user is responsible for.
        /// </summary>
        private void GetTaskDetail()
        {
            Common.DisplayLoader(true);
            try
            {
                var request = new TaskListRequest { Id = _taskId };
                var response = ServiceManager.GetInstance().HttpRequest<TaskListResponse>(SoapMethod.GetTaskList, request, HttpMethod.GET);
                // The response is a list, so the matching id is picked out of it; an empty or null
                // response gives null and then "Error".
                var task = response?.EmployeeTasks?.FirstOrDefault(t => t.Id == _taskId);
                if (task == null)
                {
                    MessagingCenter.Send(this, "Error", string.Empty);
                    return;
                }
                // IsOwnTask short-circuits, so the work group is checked only for another
                // employee's task.
                if (!task.IsOwnTask && !Common.IsWorkGroupAssigned(task.WorkType.WorkGroup.Id))
                {
                    MessagingCenter.Send(this, "TaskNotAccessible", string.Empty);
                    return;
                }
                // The fallback chain keeps Attachments non-null: fresh comments first, then those
                // that came with the task, then an empty list.
                task.Attachments = GetComments(task.Id) ?? task.Attachments ?? new List<EmployeeTaskAttachment>();
                TaskDetail = task;
                MessagingCenter.Send(this, "Done", string.Empty);
            }
            catch (Exception ex)
            {
                Logger.Log("Error in task detail", ex);
                MessagingCenter.Send(this, "Error", string.Empty);
            }
            finally
            {
                // Runs on every path, including both early returns.
                Common.DisplayLoader(false);
            }
        }

        /// <summary>
        /// The comments of the task, or null when the call fails.
        /// </summary>
        private IList<EmployeeTaskAttachment> GetComments(string taskId)
        {
            var request = new TaskCommentRequest
            {
                EmployeeTaskId = taskId,
                EmployeeId = App.Employee.EmployeeId
            };
            var response = ServiceManager.GetInstance().HttpRequest<TaskCommentResponse>(SoapMethod.GetTaskComments, request, HttpMethod.GET);
            // Null when the call returns nothing, which lets callers keep their current
            // attachments.
            return response?.EmployeeTaskAttachments;
        }

        private async void SaveComment()
        {
            // An empty comment is not sent.
            if (TaskDetail == null || string.IsNullOrWhiteSpace(CommentText)) return;
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            // TaskDetail and CommentText are read again on the worker thread, so an edit made
            // meanwhile is what gets saved.
            await Task.Run(() => SaveTaskComment());
        }

        /// <summary>
        /// Saves the new comment and reloads the comments; "Done" then carries the comment text so
        /// the page scrolls to the list.
        /// </summary>
        private void SaveTaskComment()
        {
            Common.DisplayLoader(true);
            try
            {
                // The trimmed text is sent and later echoed in "Done". For example, "  ok " is
                // saved as "ok".
                var comment = CommentText.Trim();
                var request = new TaskSaveCommentRequest
                {
                    EmployeeTaskId = TaskDetail.Id,
                    Comment = comment,
                    EmployeeId = App.Employee.EmployeeId
                };
                var response = ServiceManager.GetInstance().HttpRequest<TaskSaveCommentResponse>(SoapMethod.SaveTaskComment, request, HttpMethod.POST);
                if (response?.ValidationResult != null && response.ValidationResult.IsValid)
                {
                    // The entry is cleared only after the service accepts the comment, so a failed
                    // save keeps the text for a retry.
                    CommentText = string.Empty;
                    // A failed reload keeps the old list rather than clearing it.
                    TaskDetail.Attachments = GetComments(TaskDetail.Id) ?? TaskDetail.Attachments;
                    MessagingCenter.Send(this, "Done", comment);
                }
                else
                {
                    Common.ShowToast(AppResource.ErrorWhenSavingComment, 2);
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Error in save task comment", ex);
                Common.ShowToast(AppResource.ErrorWhenSavingComment, 2);
            }
            finally
            {
                Common.DisplayLoader(false);
            }
        }

        private async void UpdateStatus()
        {
            // Without a loaded task there is no id to send.
            if (TaskDetail == null) return;
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            await Task.Run(() => SaveTaskStatus());
        }

        /// <summary>
        /// Toggles the status as the list cells do: Done becomes NotStarted, anything else Done.
        /// "Update" carries the new status once the service accepts it.
        /// </summary>
        private void SaveTaskStatus()
        {
            Common.DisplayLoader(true);
            try
            {
                // Example: Status Done gives NotStarted, while NotStarted or any other value gives
                // Done.
                int newStatus = TaskDetail.Status == (int)EnumTaskStatus.Done ? (int)EnumTaskStatus.NotStarted : (int)EnumTaskStatus.Done;
                var request = new TaskStatusRequest
                {
                    Id = TaskDetail.Id,
                    Status = newStatus,
                    EmployeeId = App.Employee.EmployeeId
                };
                var response = ServiceManager.GetInstance().HttpRequest<TaskStatusResponse>(SoapMethod.SaveTaskStatus, request, HttpMethod.POST);
                if (response?.ValidationResult != null && response.ValidationResult.IsValid)
                {
                    // The local status changes only after the service accepts the change.
                    TaskDetail.Status = newStatus;
                    // Status is changed on the same object, so the TaskDetail setter never runs;
                    // the notification has to be raised by hand for bindings to refresh.
                    OnPropertyChanged(nameof(TaskDetail));
                    Common.ShowToast(newStatus == (int)EnumTaskStatus.Done ? AppResource.TaskMarkAsDoneSuccessfully : AppResource.TaskMarkAsUnDone, 2);
                    // The message goes out on the main thread because subscribers update the UI.
                    Device.BeginInvokeOnMainThread(() => MessagingCenter.Send(this, "Update", newStatus));
                }
                else
                {
                    Common.ShowToast(AppResource.ErrorInTaskMarkAsDone, 2);
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Error in task status", ex);
                Common.ShowToast(AppResource.ErrorInTaskMarkAsDone, 2);
            }
            finally
            {
                Common.DisplayLoader(false);
            }
        }

        private async void DeleteTask()
        {
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            await Task.Run(() => DeleteEmployeeTask());
        }

        /// <summary>
        /// "TaskDelete" carries whether the service deleted the task; the page pops on true.
        /// </summary>
        private void DeleteEmployeeTask()
        {
            Common.DisplayLoader(true);
            // Stays false when the call throws or the response is missing, so the page then stays
            // open.
            bool isDeleted = false;
            try
            {
                var request = new DeleteTaskRequest
                {
                    TaskId = TaskDetail.Id,
                    DeletedByEmployeeId = App.Employee.EmployeeId
                };
                var response = ServiceManager.GetInstance().HttpRequest<CommonResponse>(SoapMethod.DeleteTask, request, HttpMethod.DELETE);
                isDeleted = response != null && response.Success;
            }
            catch (Exception ex)
            {
                Logger.Log("Error in delete task", ex);
            }
            finally
            {
                Common.DisplayLoader(false);
            }
            // Sent after the finally block, so the page gets an answer whether the delete
            // succeeded, failed or threw.
            Device.BeginInvokeOnMainThread(() => MessagingCenter.Send(this, "TaskDelete", isDeleted));
        }

        #endregion
    }
}
