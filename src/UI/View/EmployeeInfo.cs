using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    /// <summary>
    /// The assignee block of the task detail page. A tap asks the page to change the assignee
    /// through the "ChangeAssignee" message; the page decides whether that is allowed.
    /// </summary>
    public class EmployeeInfo : StackLayout
    {
        public EmployeeInfo()
        {
            var tgrChangeAssignee = new TapGestureRecognizer();
            tgrChangeAssignee.Tapped += (sender, e) => MessagingCenter.Send<EmployeeInfo, string>(this, "ChangeAssignee", StyleId);
            GestureRecognizers.Add(tgrChangeAssignee);
        }
    }
}
