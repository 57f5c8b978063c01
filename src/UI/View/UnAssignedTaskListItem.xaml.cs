/*
 * Shows one task in a list cell and turns a tap on its assign area into a message. The constructor
 * attaches the tap handler once. Each time the binding context changes, the cell copies values
 * from the bound TaskDetails into its controls. When the context is not a TaskDetails, the
 * controls keep their previous values.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Forms.Controls;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class UnAssignedTaskListItem : ViewCell
    {
        /// <summary>
        /// Holds the task the cell currently shows, so the cell has it on hand when its assign area
        /// is tapped.
        /// </summary>
        public TaskDetails TaskDetails
        {
            get => _taskDetails;
            set => _taskDetails = value;
        }

        TaskDetails _taskDetails;

        // Gestures
        readonly TapGestureRecognizer _tgr = new TapGestureRecognizer();

        public UnAssignedTaskListItem()
        {
            InitializeComponent();        

            // The handler is attached in the constructor rather than on each binding, so rebinding
            // the cell never adds a second subscription.
            _tgr.Tapped += AssignTask;
            stackAssign.GestureRecognizers.Add(_tgr);
        }

        protected override void OnBindingContextChanged()
        {
            if (BindingContext != null)
                TaskDetails = BindingContext as TaskDetails;

            TaskDetails = BindingContext as TaskDetails;
            if (TaskDetails != null)
            {
                taskColour.Color = TaskDetails.GetColor();
                timeSlotStart.Text = TaskDetails.StartTime;
                // One opacity value dims the start time, line image, end time and name together,
                // so they fade as a group.
                timeSlotStart.Opacity = TaskDetails.TaskLblOpacity;
                imageLine.Opacity = TaskDetails.TaskLblOpacity;
                timeSlotEnd.Text = TaskDetails.EndTime;
                timeSlotEnd.Opacity = TaskDetails.TaskLblOpacity;

                labelName.Text = TaskDetails.WorkType.Name;
                labelName.Opacity = TaskDetails.TaskLblOpacity;
                imageBooking.IsVisible = TaskDetails.IsBooking;
                imageComments.IsVisible = TaskDetails.IsShowCommentList;

                stackAssign.StyleId = TaskDetails.StyleId;

                imageRepeat.IsVisible = TaskDetails.IsMultiDays;
                labelRepeat.IsVisible = TaskDetails.IsMultiDays;

                labelRepeat.Text = TaskDetails.RepeatDays;
                labelOrigin.Text = TaskDetails.OriginText;

                imageAssign.Source = "ic_task_assign.png";

                stackAssign.StyleId = TaskDetails.StyleId;

                // Only the date parts are compared. A task that starts and ends on the same day
                // shows a single date; otherwise it shows a "from - until" range. Both use day,
                // short month name and two-digit year.
                if (TaskDetails.From.Date == TaskDetails.Until.Date)
                {
                    labelTimeSlot.Text = TaskDetails.From.ToString("dd MMM yy");
                }
                else
                {
                    labelTimeSlot.Text = TaskDetails.From.ToString("dd MMM yy") + " - " + TaskDetails.Until.ToString("dd MMM yy");
                }
            }
        }

        void AssignTask(object sender, System.EventArgs e)
        {
            // The search page, which shows this cell, listens for this message from this cell type.
            MessagingCenter.Send(this, "ChangeAssignee", true);
        }
    }
}
