/*
 * A list cell that shows one task's time slot, name, colour and marker icons from its binding
 * context. Tapping the completion area flips the task between to-be-confirmed and to-be-done. The
 * tap handler checks the network, shows a loader and posts the new status off the UI thread. On
 * success it restyles the cell, records analytics and, after a half-second wait, publishes an
 * "ApplyFilter" message with the task id and new status. The handler reads the same cached
 * _taskDetails that the binding step fills.
 */
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskComment;
using System;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class TaskListItem : ViewCell
    {
        /// <summary>
        /// Cached binding context, set on every context change; it becomes null when the context is
        /// not a TaskDetails.
        /// </summary>
        private TaskDetails _taskDetails;
        private readonly TapGestureRecognizer _tgr = new TapGestureRecognizer();
        IAnalyticsService _analytics;

        public TaskListItem()
        {
            InitializeComponent();
            _analytics = DependencyService.Get<IAnalyticsService>();
            // The handler is attached once in the constructor, so a reused cell acts on whatever
            // _taskDetails is current at tap time.
            _tgr.Tapped += TaskCompleted;
            stackComplete.GestureRecognizers.Add(_tgr);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            _taskDetails = BindingContext as TaskDetails;
            // With a non-TaskDetails context, the labels and images keep their previous values.
            if (_taskDetails == null)
                return;

            taskColour.Color = _taskDetails.GetColor();
            timeSlotStart.Text = _taskDetails.StartTime;
            timeSlotStart.Opacity = _taskDetails.TaskLblOpacity;
            imageLine.Opacity = _taskDetails.TaskLblOpacity;
            timeSlotEnd.Text = _taskDetails.EndTime;
            timeSlotEnd.Opacity = _taskDetails.TaskLblOpacity;
            labelName.Text = _taskDetails.WorkType.Name;
            labelName.Opacity = _taskDetails.TaskLblOpacity;
            imageBooking.IsVisible = _taskDetails.IsBooking;
            imageComments.IsVisible = _taskDetails.IsShowCommentList;
            // The tap handler parses this as "id|status" when _taskDetails is null.
            stackComplete.StyleId = _taskDetails.StyleId;


            imageRepeat.IsVisible = _taskDetails.IsMultiDays;
            labelRepeat.IsVisible = _taskDetails.IsMultiDays;

            labelRepeat.Text = _taskDetails.RepeatDays;
            labelOrigin.Text = _taskDetails.OriginText;
            imageComplete.Source = _taskDetails.CompletedImgSource;
        }

        /// <summary>
        /// An async void event handler, so every failure must be caught inside it.
        /// </summary>
        private async void TaskCompleted(object sender, EventArgs eventArgs)
        {
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, (int)ToastDuration.Short);
                return;
            }

            try
            {
                Common.DisplayLoader(true);
                // Only ToBeConfirmed maps to ToBeDone, and every other status maps to
                // ToBeConfirmed. Without cached details, StyleId "42|3" gives status 3, which
                // becomes ToBeConfirmed unless 3 is ToBeConfirmed.
                var newStatus = (_taskDetails == null ? Convert.ToInt32((sender as StackLayout).StyleId.Split('|')[1]) :
                    _taskDetails.Status) == (int)EnumTaskStatus.ToBeConfirmed ? (int)EnumTaskStatus.ToBeDone : (int)EnumTaskStatus.ToBeConfirmed;
                var taskId = _taskDetails == null ? (sender as StackLayout).StyleId.Split('|')[0] : _taskDetails.Id;
                var request = new TaskStatusRequest
                {
                    Id = taskId,
                    Status = newStatus,
                    EmployeeId = App.Employee.EmployeeId
                };
                // The save call runs off the UI thread while the loader is shown.
                var response = await System.Threading.Tasks.Task.Run(() => ServiceManager.GetInstance().HttpRequest<TaskStatusResponse>(SoapMethod.SaveTaskStatus,
                    request, HttpMethod.POST));
                // A null response or failed validation leaves the status and styling untouched and
                // shows the error toast.
                if (response != null && response.ValidationResult.IsValid)
                {
                    _taskDetails.Status = newStatus;
                    // Both branches call GetColor after Status is updated, and the opacity values
                    // mirror the two states.
                    if (newStatus == (int)EnumTaskStatus.ToBeConfirmed)
                    {
                        imageComplete.Source = "icn_done_highlighted.png";
                        timeSlotStart.Opacity = 0.5;
                        timeSlotEnd.Opacity = 0.5;
                        imageLine.Opacity = 0.5;
                        labelName.Opacity = 0.5;
                        taskColour.Color = _taskDetails.GetColor();
                    }
                    else
                    {
                        imageComplete.Source = "icn_done_default.png";
                        timeSlotStart.Opacity = 1;
                        timeSlotEnd.Opacity = 1;
                        imageLine.Opacity = 1;
                        labelName.Opacity = 1;
                        taskColour.Color = _taskDetails.GetColor();
                    }
                    _analytics.Track(EnumAnalytics.TaskListPage, "Change task status", (_taskDetails.Status == (int)EnumTaskStatus.ToBeDone) ? "ToDo" : "Done");
                    await Common.WaitAndExecute(500, () =>
                    {
                        // The payload has the same "id|status" shape as StyleId, for example
                        // "42|2".
                        MessagingCenter.Send<TaskListItem, string>(this, "ApplyFilter", taskId + "|" + newStatus);
                    });
                    // The loader stays visible until the delayed message has been sent.
                    Common.DisplayLoader(false);
                    Common.ShowToast(AppResource.TaskMarkAsDoneSuccessfully, (int)ToastDuration.Short);
                }
                else
                {
                    Common.DisplayLoader(false);
                    Common.ShowToast(AppResource.ErrorInTaskMarkAsDone, (int)ToastDuration.Short);
                }
            }
            catch (Exception ex)
            {
                // Exceptions here include StyleId parse failures. They get the same loader reset
                // and toast as a rejected save.
                Logger.Log("Error in TaskCompleted Event : ", ex);
                Logger.Log("Error in TaskCompleted Event : " + ex.StackTrace, null);
                Common.DisplayLoader(false);
                Common.ShowToast(AppResource.ErrorInTaskMarkAsDone, (int)ToastDuration.Short);
            }
        }
    }
}
