/*
 * Shows one task row and lets the user toggle it between Done and NotStarted by tapping the
 * completion area. Binding copies display values from a TaskDetails context into the controls and
 * caches the context for the tap handler. A tap checks the network, shows the loader, and posts a
 * SaveTaskStatus request on a background thread. Only on a valid response does it update the
 * model, dim or restore the row, record an analytics event, and, half a second later, broadcast
 * "ApplyFilter" with "id|status". A failed response or an exception hides the loader and shows an
 * error toast.
 */
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskComment;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager;
using System;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class TaskFastCell : ViewCell
    {
        private TaskDetails _taskDetails;
        private readonly TapGestureRecognizer _tgr = new TapGestureRecognizer();
        /// <summary>
        /// Resolved once per cell through DependencyService and used only after a successful status
        /// change.
        /// </summary>
        private readonly IAnalyticsService _analytics;

        public TaskFastCell()
        {
            InitializeComponent();
            _analytics = DependencyService.Get<IAnalyticsService>();
            _tgr.Tapped += TaskCompleted;
            stackComplete.GestureRecognizers.Add(_tgr);
        }

        protected override void OnBindingContextChanged()
        {
            if (BindingContext != null)
                _taskDetails = BindingContext as TaskDetails;

            _taskDetails = BindingContext as TaskDetails;
            if (_taskDetails != null)
            {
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
                // The tap handler parses this StyleId as "id|status" when no TaskDetails is
                // cached.
                stackComplete.StyleId = _taskDetails.StyleId;
                imageRepeat.IsVisible = _taskDetails.IsMultiDays;
                labelRepeat.IsVisible = _taskDetails.IsMultiDays;
                labelRepeat.Text = _taskDetails.RepeatDays;
                labelOrigin.Text = _taskDetails.OriginText;
                imageComplete.Source = _taskDetails.CompletedImgSource;
            }
        }

        private async void TaskCompleted(object sender, EventArgs eventArgs)
        {

            // Checked before the loader is shown, so an offline tap only produces a toast and
            // changes nothing.
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }

            try
            {
                Common.DisplayLoader(true);

                // Toggles the status: a Done task becomes NotStarted and any other status becomes
                // Done. The current value comes from the model, or from index 1 of the StyleId
                // when no model is cached.
                int newStatus = (_taskDetails == null ? Convert.ToInt32((sender as StackLayout).StyleId.Split('|')[1]) : _taskDetails.Status) == (int)EnumTaskStatus.Done ? (int)EnumTaskStatus.NotStarted : (int)EnumTaskStatus.Done;
                string taskId = _taskDetails == null ? (sender as StackLayout).StyleId.Split('|')[0] : _taskDetails.Id;


                var request = new TaskStatusRequest
                {
                    Id = taskId,
                    Status = newStatus,
                    EmployeeId = App.Employee.EmployeeId
                };

                // The request runs off the UI thread, and the loader stays up until the server
                // answers.
                var response = await System.Threading.Tasks.Task.Run(() => ServiceManager.GetInstance().HttpRequest<TaskStatusResponse>(SoapMethod.SaveTaskStatus, request, HttpMethod.POST));

                // The model and visuals change only after the server accepts the request, so a
                // rejected change leaves the row as it was.
                if (response != null && response.ValidationResult.IsValid)
                {
                    _taskDetails.Status = newStatus;
                    if (newStatus == (int)EnumTaskStatus.Done)
                    {
                        imageComplete.Source = "icn_done_highlighted.png";

                        // A done task is dimmed to half opacity and loses its colour bar; the else
                        // branch restores full opacity and the task's colour.
                        timeSlotStart.Opacity = 0.5;
                        timeSlotEnd.Opacity = 0.5;
                        imageLine.Opacity = 0.5;
                        labelName.Opacity = 0.5;
                        this.taskColour.Color = Color.Transparent;
                    }
                    else
                    {
                        imageComplete.Source = "icn_done_default.png";

                        timeSlotStart.Opacity = 1;
                        timeSlotEnd.Opacity = 1;
                        imageLine.Opacity = 1;
                        labelName.Opacity = 1;
                        this.taskColour.Color = _taskDetails.GetColor();
                    }

                    _analytics.Track(EnumAnalytics.TaskListPage, "Change task status", _taskDetails.Status == (int)EnumTaskStatus.NotStarted ? "ToDo" : "Done");

                    // The filter message goes out after a 500 ms wait and carries the task id and
                    // new status, for example "T1|" followed by the status number.
                    await Common.WaitAndExecute(500, () => { MessagingCenter.Send<TaskFastCell, string>(this, "ApplyFilter", $"{taskId}|{newStatus}"); });
                }
                else
                {
                    Common.DisplayLoader(false);
                    Common.ShowToast(AppResource.ErrorInTaskMarkAsDone, 2);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and then its stack trace as separate entries before the
                // loader is hidden and the toast is shown.
                Logger.Log("Error in TaskCompleted Event : ", ex);
                Logger.Log("Error in TaskCompleted Event : " + ex.StackTrace);
                Common.DisplayLoader(false);
                Common.ShowToast(AppResource.ErrorInTaskMarkAsDone, 2);
            }
        }


    }
}
