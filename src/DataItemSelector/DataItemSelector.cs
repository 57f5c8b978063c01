/*
 * Picks the list row view for each item: a TaskDetails item gets an assigned or unassigned task
 * row depending on whether it has an employee id, and any other item gets a booking row.
 */
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;
using Xamarin.Forms;

namespace DataItemSelector
{
    public class DataItemSelector : DataTemplateSelector
    {
        /// <summary>
        /// The three templates are built once in the constructor, and the same instances are
        /// returned for every item.
        /// </summary>
        readonly DataTemplate _bookingDataTemplate;
        readonly DataTemplate _taskDataTemplate;
        readonly DataTemplate _unAssignedTaskDataTemplate;
        public DataItemSelector()
        {
            _taskDataTemplate = new DataTemplate(typeof(BELLERA.BRIRITRO.TaskFlow.UI.View.TaskListItem));
            _unAssignedTaskDataTemplate = new DataTemplate(typeof(BELLERA.BRIRITRO.TaskFlow.UI.View.UnAssignedTaskListItem));
            _bookingDataTemplate = new DataTemplate(typeof(BELLERA.BRIRITRO.TaskFlow.UI.View.BookingListItem));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The check is on the exact runtime type, so a subclass of TaskDetails gets the
            // booking row; a null item fails at GetType.
            if (item.GetType() == typeof(TaskDetails))
            {
                TaskDetails details = item as TaskDetails;
                return string.IsNullOrEmpty(details.EmployeeId) ? _unAssignedTaskDataTemplate : _taskDataTemplate;
            }
            else
            {
                return _bookingDataTemplate;
            }

        }
    }
}
