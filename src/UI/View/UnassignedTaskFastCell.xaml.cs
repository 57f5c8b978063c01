/*
 * A list cell that shows one TaskDetails item. When its binding context changes, it copies that
 * item's colour, times, name, icons, repeat and origin text and date range into its named XAML
 * elements. A tap on the assign area sends a "ChangeAssignee" message through MessagingCenter.
 */
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class UnassignedTaskFastCell : ViewCell
    {
        readonly TapGestureRecognizer _tgr = new TapGestureRecognizer();

        public UnassignedTaskFastCell()
        {
            InitializeComponent();
            _tgr.Tapped += AssignTask;
            // InitializeComponent must run first so that stackAssign exists when the tap
            // recognizer is attached.
            stackAssign.GestureRecognizers.Add(_tgr);
        }

        public TaskDetails TaskDetails { get; set; }

        protected override void OnBindingContextChanged()
        {
            if (BindingContext != null)
                TaskDetails = BindingContext as TaskDetails;

            // The cast yields null for null or any non-TaskDetails context, and then the elements
            // keep whatever they last showed.
            TaskDetails = BindingContext as TaskDetails;

            if (TaskDetails != null)
            {
                taskColour.Color = TaskDetails.GetColor();
                timeSlotStart.Text = TaskDetails.StartTime;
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

                // Only the Date parts are compared, so different times on one day still show a
                // single date, while a span shows both dates joined by " - ".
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
            // The message carries no task data, so a subscriber can read TaskDetails from the
            // sending cell.
            MessagingCenter.Send<UnassignedTaskFastCell, bool>(this, "ChangeAssignee", true);
        }
    }
}
