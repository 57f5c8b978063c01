/*
 * A filter sheet for the task list. The user picks task status (to-do, completed), link type
 * (booking, rental, other), "my tasks", sort order and which work groups to show. Each checkbox or
 * radio keeps its on/off state as the string "1" or "0" in a StyleId, and the tap handlers flip
 * those strings along with the icons. The constructor first fills the controls from stored
 * application properties through SetRefineCriteria. Apply turns the StyleIds into filter enum
 * values, writes them back to the properties, sets reload flags on the TaskListPage at the root of
 * the navigation stack, saves the work groups and pops the page; Reset writes defaults instead.
 */
using Newtonsoft.Json;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class TaskFilterPage : ContentPage
    {
        /// <summary>
        /// View model bound to the work group list; ListItem_OnItemTapped pushes the changed groups
        /// to it through UpdateCommand.
        /// </summary>
        private readonly WorkGroupListViewModel _oModel;
        /// <summary>
        /// One recognizer is shared by all five checkbox stacks, so TgrCheckBox_Tapped tells them
        /// apart by its sender.
        /// </summary>
        private readonly TapGestureRecognizer _tgrCheckBox = new TapGestureRecognizer();
        private readonly TapGestureRecognizer _tgrRadio = new TapGestureRecognizer();
        private readonly TapGestureRecognizer _tgrMyTask = new TapGestureRecognizer();
        /// <summary>
        /// Set by any tap on "my tasks" or on a work group. On Apply it forces IsReloadData even
        /// when the "my tasks" value ends where it started.
        /// </summary>
        private bool _shouldReloadData = false;
        /// <summary>
        /// Stays false while a work group tap is being handled, so a second tap arriving before the
        /// first finishes is ignored.
        /// </summary>
        private bool _flagGesture = true;
        /// <summary>
        /// The "MyTasks" value read in SetRefineCriteria. Apply and Reset compare against it to
        /// decide whether the task list must reload.
        /// </summary>
        int _previousMyTaskValue;
        /// <summary>
        /// Work groups edited on this page. The constructor's filtered copy is replaced by the full
        /// stored list after ResetWorkGroupSelection.
        /// </summary>
        private GetWorkGroupResponse _workGroupData;
        private IAnalyticsService _analytics;

        public TaskFilterPage(HomePage view)
        {
            InitializeComponent();

            // The "my tasks" checkbox and its title are hidden together for employees flagged to
            // hide it.
            if (App.Employee.TaskflowHideMyTasks)
            {
                stackChkMyTask.IsVisible = false;
                stackTitleMyTask.IsVisible = false;
            }

            _oModel = new WorkGroupListViewModel(false);
            BindingContext = _oModel;

            _analytics = DependencyService.Get<IAnalyticsService>();

            var workGroupData = JsonConvert.DeserializeObject<GetWorkGroupResponse>(
                Convert.ToString(Properties.GetApplicationProperty("WorkGroups", true)));

            // Keeps only the groups with a responsible whose EmployeeId is the current employee's
            // id. SelectMany yields a group once for every matching responsible, so Distinct keeps
            // each group once.
            var objFinalList = workGroupData.WorkGroups.SelectMany(
                workGroup => workGroup.Responsibles.Where(
                    responsibility => responsibility.EmployeeId.Equals(App.Employee.EmployeeId))
                , (workGroup, responsibility) => workGroup).Distinct().ToList();

            // From here on the page edits only this filtered list, so the JSON that Apply saves
            // under "WorkGroups" holds just these groups.
            workGroupData.WorkGroups = objFinalList;

            _workGroupData = workGroupData;
            View = view;

            // The planner options stack is shown only when App.UserType is 0.
            StckRootPlannerOption.IsVisible = App.UserType == 0;

            _tgrCheckBox.Tapped += TgrCheckBox_Tapped;
            stackChkTaskTodo.GestureRecognizers.Add(_tgrCheckBox);
            stackChkTaskComplete.GestureRecognizers.Add(_tgrCheckBox);
            stackChkTaskBooking.GestureRecognizers.Add(_tgrCheckBox);
            stackChkTaskRental.GestureRecognizers.Add(_tgrCheckBox);
            stackChkTaskOthers.GestureRecognizers.Add(_tgrCheckBox);

            _tgrRadio.Tapped += TgrRadio_Tapped;
            stackRdTaskSortAsc.GestureRecognizers.Add(_tgrRadio);
            stackRdTaskSortDes.GestureRecognizers.Add(_tgrRadio);

            _tgrMyTask.Tapped += MyTask_Tapped;
            stackChkMyTask.GestureRecognizers.Add(_tgrMyTask);

            // Must run after the recognizers are attached; it fills the StyleIds that the tap
            // handlers and Apply read.
            SetRefineCriteria();
        }

        #region *** Properties ***
        public List<WorkGroup> WorkGroupList { get; set; }
        public HomePage View { get; set; }
        #endregion

        #region *** Public Methods ***

        /// <summary>
        /// Builds a comma-separated list of the Ids of shown work groups where the current employee
        /// is a responsible. It reads either the "WorkGroupsUnAssigned" or the "WorkGroups"
        /// property. Without Distinct, a group with two matching responsibles is listed twice.
        /// </summary>
        public static string GetSelctedWorkGroups(bool isFromUnAssignedFilter = false)
        {
            string result = null;
            var workGroupData = JsonConvert.DeserializeObject<GetWorkGroupResponse>(
                   isFromUnAssignedFilter ? Convert.ToString(Properties.GetApplicationProperty("WorkGroupsUnAssigned", true)) : Convert.ToString(Properties.GetApplicationProperty("WorkGroups", true)));

            var objFinalList = workGroupData.WorkGroups.SelectMany(
                workGroup => workGroup.Responsibles.Where(
                    responsibility => responsibility.EmployeeId.Equals(App.Employee.EmployeeId))
                , (workGroup, responsibility) => workGroup).ToList();

            // Each id is prefixed with a comma, and a null result concatenates as empty. For shown
            // groups 3 and 7 the text grows from ",3" to ",3,7".
            foreach (var workGroup in objFinalList)
            {
                if (workGroup.IsShow)
                    result = result + ',' + workGroup.Id;
            }

            // Dropping the leading comma turns ",3,7" into "3,7". When no group is shown the
            // method returns null, not an empty string.
            return !string.IsNullOrEmpty(result) ? result.Remove(0, 1) : null;
        }

        /// <summary>
        /// Restores the defaults: all statuses, all link types, ascending sort and "my tasks" on.
        /// It writes the stored properties first, then redraws the controls to match. Unlike Apply,
        /// it does not pop the page.
        /// </summary>
        public void Reset(object sender, EventArgs e)
        {
            Properties.SetApplicationProperty("TaskStatusFilter", Convert.ToString((int)TaskStatusFilter.All));
            Properties.SetApplicationProperty("TaskLinkFilter", Convert.ToString((int)TaskLinkFilter.All));
            Properties.SetApplicationProperty("TaskTimeSort", Convert.ToString((int)TaskTimeSort.Ascending));
            Properties.SetApplicationProperty("TaskLinkBooking", 1);
            Properties.SetApplicationProperty("TaskLinkRental", 1);
            Properties.SetApplicationProperty("TaskLinkOther", 1);
            Properties.SetApplicationProperty("MyTasks", 1);

            (Navigation.NavigationStack[0] as TaskListPage).IsReloadData = !(_previousMyTaskValue == 1);

            // Selects ascending unless the ascending image's StyleId is already "1", in which case
            // nothing changes.
            TgrRadio_Tapped(stackRdTaskSortAsc, null);
            imageChkTaskTodo.Source = "icn_checked.png";
            stackChkTaskTodo.StyleId = Convert.ToString((int)Number.One);
            imageChkTaskComplete.Source = "icn_checked.png";
            stackChkTaskComplete.StyleId = Convert.ToString((int)Number.One);
            imageChkTaskBooking.Source = "icn_checked.png";
            stackChkTaskBooking.StyleId = Convert.ToString((int)Number.One);
            imageChkTaskRental.Source = "icn_checked.png";
            stackChkTaskRental.StyleId = Convert.ToString((int)Number.One);
            imageChkTaskOthers.Source = "icn_checked.png";
            stackChkTaskOthers.StyleId = Convert.ToString((int)Number.One);
            // Forced to "0" so that the MyTask_Tapped call below flips it to "1" and the checked
            // icon. That call also sets _shouldReloadData and sends a "yes" analytics event.
            stackChkMyTask.StyleId = Convert.ToString((int)Number.Zero);
            MyTask_Tapped(stackChkMyTask, null);

            // Marks every stored work group as shown and replaces _workGroupData with that stored
            // list.
            ResetWorkGroupSelection();
            _oModel.UpdateCommand.Execute(null);
            _analytics.Track(EnumAnalytics.TaskFilterPage, "Task filter reset", "Reset");
            if (Navigation.NavigationStack[0] is TaskListPage taskListPage)
            {
                taskListPage.IsOnlyRefreshList = true;
            }
        }

        #endregion Public
        #region *** Private Methods ***

        /// <summary>
        /// Each opening is sent to analytics, and logged as a screen-open event only while event
        /// tracing is on.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            _analytics.Track(EnumAnalytics.TaskFilterPage);
            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_OPEN, "Task Filter Page");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_CLOSE, "Task Filter Page");
        }

        /// <summary>
        /// Copies stored filter values into the controls. Status and sort come from enum-valued
        /// properties; the three link boxes and "my tasks" come from their own 0/1 properties. A
        /// checkbox is on when its property converts to 1.
        /// </summary>
        private void SetRefineCriteria()
        {
            stackTaskCriteria.IsVisible = true;
            var taskStatus = (TaskStatusFilter)Convert.ToInt32(Properties.GetApplicationProperty("TaskStatusFilter", false));
            var taskLink = (TaskLinkFilter)Convert.ToInt32(Properties.GetApplicationProperty("TaskLinkFilter", false));
            var taskSorting = (TaskTimeSort)Convert.ToInt32(Properties.GetApplicationProperty("TaskTimeSort", false));

            // Confirmed and Refused leave both status checkboxes as they already are. A stored
            // value outside the enum throws ArgumentOutOfRangeException from the constructor.
            switch (taskStatus)
            {
                case TaskStatusFilter.All:
                    stackChkTaskComplete.StyleId = Convert.ToString((int)Number.One);
                    imageChkTaskComplete.Source = "icn_checked.png";
                    stackChkTaskTodo.StyleId = Convert.ToString((int)Number.One);
                    imageChkTaskTodo.Source = "icn_checked.png";
                    break;

                case TaskStatusFilter.Todo:
                    stackChkTaskComplete.StyleId = Convert.ToString((int)Number.Zero);
                    imageChkTaskComplete.Source = "icn_unchecked.png";
                    stackChkTaskTodo.StyleId = Convert.ToString((int)Number.One);
                    imageChkTaskTodo.Source = "icn_checked.png";
                    break;

                case TaskStatusFilter.Completed:
                    stackChkTaskComplete.StyleId = Convert.ToString((int)Number.One);
                    imageChkTaskComplete.Source = "icn_checked.png";
                    stackChkTaskTodo.StyleId = Convert.ToString((int)Number.Zero);
                    imageChkTaskTodo.Source = "icn_unchecked.png";
                    break;

                case TaskStatusFilter.Confirmed:
                    break;

                case TaskStatusFilter.Refused:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            stackChkTaskBooking.StyleId = Convert.ToString(Properties.GetApplicationProperty("TaskLinkBooking", false));
            imageChkTaskBooking.Source = Convert.ToInt32(Properties.GetApplicationProperty("TaskLinkBooking", false)) == 1 ? "icn_checked.png" : "icn_unchecked.png";
            stackChkTaskRental.StyleId = Convert.ToString(Properties.GetApplicationProperty("TaskLinkRental", false));
            imageChkTaskRental.Source = Convert.ToInt32(Properties.GetApplicationProperty("TaskLinkRental", false)) == 1 ? "icn_checked.png" : "icn_unchecked.png";
            stackChkTaskOthers.StyleId = Convert.ToString(Properties.GetApplicationProperty("TaskLinkOther", false));
            imageChkTaskOthers.Source = Convert.ToInt32(Properties.GetApplicationProperty("TaskLinkOther", false)) == 1 ? "icn_checked.png" : "icn_unchecked.png";
            // Remembered so that Apply and Reset can tell whether "my tasks" changed during this
            // visit.
            _previousMyTaskValue = Convert.ToInt32(Properties.GetApplicationProperty("MyTasks", false));
            stackChkMyTask.StyleId = Convert.ToString(Properties.GetApplicationProperty("MyTasks", false));
            imageChkMyTask.Source = Convert.ToInt32(Properties.GetApplicationProperty("MyTasks", false)) == 1 ? "icn_checked.png" : "icn_unchecked.png";

            // For sorting, the state lives on the images, not the stacks. Values other than
            // Ascending or Descedning leave both images untouched.
            switch (taskSorting)
            {
                case TaskTimeSort.Ascending:
                    imageRdTaskSortAsc.Source = "icn_check.png";
                    imageRdTaskSortAsc.StyleId = Convert.ToString((int)Number.One);
                    imageRdTaskSortDes.Source = null;
                    imageRdTaskSortDes.StyleId = Convert.ToString((int)Number.Zero);
                    break;

                case TaskTimeSort.Descedning:
                    imageRdTaskSortAsc.Source = null;
                    imageRdTaskSortAsc.StyleId = Convert.ToString((int)Number.Zero);
                    imageRdTaskSortDes.Source = "icn_check.png";
                    imageRdTaskSortDes.StyleId = Convert.ToString((int)Number.One);
                    break;
            }
        }

        /// <summary>
        /// Turns on the tapped sort option and turns off the other. It expects the sender's StyleId
        /// to be "Asc" or "Des" and the image to be child 1 of each stack. Tapping the option that
        /// is already on changes nothing.
        /// </summary>
        private void TgrRadio_Tapped(object sender, EventArgs e)
        {
            StackLayout radio = sender as StackLayout;
            Image imageAsc = null;
            Image imageDes = null;

            imageAsc = stackRdTaskSortAsc.Children[1] as Image;
            imageDes = stackRdTaskSortDes.Children[1] as Image;

            if (radio.StyleId == "Asc" && imageAsc.StyleId == Convert.ToString((int)Number.Zero))
            {
                imageAsc.Source = "icn_check.png";
                imageAsc.StyleId = Convert.ToString((int)Number.One);
                imageDes.Source = null;
                imageDes.StyleId = Convert.ToString((int)Number.Zero);
            }
            else if (radio.StyleId == "Des" && imageDes.StyleId == Convert.ToString((int)Number.Zero))
            {
                imageAsc.Source = null;
                imageAsc.StyleId = Convert.ToString((int)Number.Zero);
                imageDes.Source = "icn_check.png";
                imageDes.StyleId = Convert.ToString((int)Number.One);
            }
        }

        /// <summary>
        /// Toggles a status or link checkbox, but will not turn off the last one left on in its
        /// group. The check looks only at the other boxes: with booking on and rental and other
        /// off, tapping booking shows a toast and booking stays on.
        /// </summary>
        private void TgrCheckBox_Tapped(object sender, EventArgs e)
        {
            StackLayout check = sender as StackLayout;

            if ((check == stackChkTaskTodo && stackChkTaskComplete.StyleId == Convert.ToString((int)Number.Zero))
                || (check == stackChkTaskComplete && stackChkTaskTodo.StyleId == Convert.ToString((int)Number.Zero))
                || (check == stackChkTaskBooking && stackChkTaskOthers.StyleId == Convert.ToString((int)Number.Zero) && stackChkTaskRental.StyleId == Convert.ToString((int)Number.Zero))
                || (check == stackChkTaskOthers && stackChkTaskRental.StyleId == Convert.ToString((int)Number.Zero) && stackChkTaskBooking.StyleId == Convert.ToString((int)Number.Zero))
                || (check == stackChkTaskRental && stackChkTaskBooking.StyleId == Convert.ToString((int)Number.Zero) && stackChkTaskOthers.StyleId == Convert.ToString((int)Number.Zero)))
            {
                Common.ShowToast(AppResource.AtleastOneOptionMustBeSelected, 2);
            }
            else
            {
                // The checkbox icon is assumed to be child 1 of the tapped stack.
                var image = (sender as StackLayout).Children[1] as Image;

                if (check.StyleId == Convert.ToString((int)Number.One))
                {
                    image.Source = "icn_unchecked.png";
                    check.StyleId = Convert.ToString((int)Number.Zero);
                }
                else
                {
                    image.Source = "icn_checked.png";
                    check.StyleId = Convert.ToString((int)Number.One);
                }
            }
        }

        /// <summary>
        /// Toggles "my tasks" with no minimum rule and records the new state in analytics. Reset
        /// also calls it directly with a null EventArgs.
        /// </summary>
        private void MyTask_Tapped(object sender, EventArgs e)
        {
            StackLayout check = sender as StackLayout;
            var image = (sender as StackLayout).Children[1] as Image;
            if (check.StyleId == Convert.ToString((int)Number.One))
            {
                image.Source = "icn_unchecked.png";
                check.StyleId = Convert.ToString((int)Number.Zero);
            }
            else
            {
                image.Source = "icn_checked.png";
                check.StyleId = Convert.ToString((int)Number.One);
            }
            _shouldReloadData = true;
            _analytics.Track(EnumAnalytics.TaskFilterPage, "Show my task", check.StyleId == Convert.ToString((int)Number.One) ? "yes" : "no");
        }

        /// <summary>
        /// Saves the current selections and closes the page. A pair or trio of checkboxes that are
        /// all on or all off counts as All. Exactly one on maps to that option's enum value.
        /// </summary>
        private void ButtonApply_OnClicked(object sender, EventArgs e)
        {
            var taskStatus = TaskStatusFilter.All;
            var taskLink = TaskLinkFilter.All;
            var taskSorting = TaskTimeSort.Ascending;

            if ((stackChkTaskTodo.StyleId == Convert.ToString((int)Number.One) && stackChkTaskComplete.StyleId == Convert.ToString((int)Number.One))
                || (stackChkTaskTodo.StyleId == Convert.ToString((int)Number.Zero) && stackChkTaskComplete.StyleId == Convert.ToString((int)Number.Zero)))
                taskStatus = TaskStatusFilter.All;
            else if (stackChkTaskTodo.StyleId == Convert.ToString((int)Number.One) && stackChkTaskComplete.StyleId == Convert.ToString((int)Number.Zero))
                taskStatus = TaskStatusFilter.Todo;
            else if (stackChkTaskTodo.StyleId == Convert.ToString((int)Number.Zero) && stackChkTaskComplete.StyleId == Convert.ToString((int)Number.One))
                taskStatus = TaskStatusFilter.Completed;

            // When two of the three link boxes are on, no branch matches and taskLink stays All.
            // For example, booking 1, rental 1, other 0 gives All. The per-box properties written
            // below still keep that exact choice.
            if ((stackChkTaskBooking.StyleId == Convert.ToString((int)Number.One) && stackChkTaskRental.StyleId == Convert.ToString((int)Number.One) && stackChkTaskOthers.StyleId == Convert.ToString((int)Number.One))
                || (stackChkTaskBooking.StyleId == Convert.ToString((int)Number.Zero) && stackChkTaskRental.StyleId == Convert.ToString((int)Number.Zero) && stackChkTaskOthers.StyleId == Convert.ToString((int)Number.Zero)))
                taskLink = TaskLinkFilter.All;
            else if (stackChkTaskBooking.StyleId == Convert.ToString((int)Number.One) && stackChkTaskRental.StyleId == Convert.ToString((int)Number.Zero) && stackChkTaskOthers.StyleId == Convert.ToString((int)Number.Zero))
                taskLink = TaskLinkFilter.Bookings;
            else if (stackChkTaskBooking.StyleId == Convert.ToString((int)Number.Zero) && stackChkTaskRental.StyleId == Convert.ToString((int)Number.One) && stackChkTaskOthers.StyleId == Convert.ToString((int)Number.Zero))
                taskLink = TaskLinkFilter.Rentals;
            else if (stackChkTaskBooking.StyleId == Convert.ToString((int)Number.Zero) && stackChkTaskOthers.StyleId == Convert.ToString((int)Number.One) && stackChkTaskRental.StyleId == Convert.ToString((int)Number.Zero))
                taskLink = TaskLinkFilter.Others;

            // Ascending is chosen only when its image StyleId is "1"; anything else is saved as
            // Descedning.
            if (imageRdTaskSortAsc.StyleId == Convert.ToString((int)Number.One))
                taskSorting = TaskTimeSort.Ascending;
            else
                taskSorting = TaskTimeSort.Descedning;

            Properties.SetApplicationProperty("TaskStatusFilter", Convert.ToString((int)taskStatus), false);
            Properties.SetApplicationProperty("TaskLinkFilter", Convert.ToString((int)taskLink), false);
            Properties.SetApplicationProperty("TaskTimeSort", Convert.ToString((int)taskSorting), false);
            Properties.SetApplicationProperty("TaskLinkBooking", Convert.ToInt32(stackChkTaskBooking.StyleId), false);
            Properties.SetApplicationProperty("TaskLinkRental", Convert.ToInt32(stackChkTaskRental.StyleId), false);
            Properties.SetApplicationProperty("TaskLinkOther", Convert.ToInt32(stackChkTaskOthers.StyleId), false);
            (Navigation.NavigationStack[0] as TaskListPage).IsReloadData = (_previousMyTaskValue != Convert.ToInt32(stackChkMyTask.StyleId) || _shouldReloadData);
            Properties.SetApplicationProperty("MyTasks", Convert.ToInt32(stackChkMyTask.StyleId), false);
            _analytics.Track(EnumAnalytics.TaskFilterPage, "Task filter applied", "Applied");
            _analytics.Track(EnumAnalytics.TaskFilterPage, "Task status filter", taskStatus.GetDescription());

            if (Navigation.NavigationStack[0] is TaskListPage taskListPage)
            {
                taskListPage.IsOnlyRefreshList = true;
            }
            // Saves the edited work group visibility. This is the constructor's filtered list, or
            // the full list after a reset.
            Properties.SetApplicationProperty("WorkGroups", JsonConvert.SerializeObject(_workGroupData), true);
            Navigation.PopAsync();
        }

        /// <summary>
        /// Toggles whether a tapped work group is shown, keeping at least one group shown. Hiding
        /// is allowed only while more than one group is shown; otherwise a toast appears. Showing
        /// is always allowed.
        /// </summary>
        private void ListItem_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (!_flagGesture)
                return;
            _flagGesture = false;

            _analytics.Track(EnumAnalytics.TaskFilterPage, "Workgroup Changed");
            var item = e.Item as WorkGroup;
            if (item.IsShow)
            {
                if (_workGroupData.WorkGroups.Count(wg => wg.IsShow) > 1)
                {
                    item.IsShow = !item.IsShow;
                }
                else
                {
                    Common.ShowToast(AppResource.AtleastOneOptionMustBeSelected, 2);
                }
            }
            else
            {
                item.IsShow = !item.IsShow;
            }

            var workGroups = _workGroupData.WorkGroups;

            // Copies the new state onto every entry with the tapped item's Id, so the saved list
            // matches even when the tapped object is a different instance than the entry in
            // _workGroupData.
            foreach (var workgroup in workGroups.Where(wg => wg.Id == item.Id))
            {
                workgroup.IsShow = item.IsShow;
            }

            _workGroupData.WorkGroups = workGroups;

            _oModel.UpdateCommand.Execute(_workGroupData.WorkGroups);
            _flagGesture = true;

            // Clears the row's selection so it does not stay highlighted.
            listWorkGroup.SelectedItem = null;
            // Makes Apply request a task list reload even when "my tasks" is unchanged.
            _shouldReloadData = true;
        }

        /// <summary>
        /// Reads the full stored work group list, not the employee-filtered one, marks every group
        /// shown and saves it straight away. The page then edits that list.
        /// </summary>
        private void ResetWorkGroupSelection()
        {
            var workGroupData = JsonConvert.DeserializeObject<GetWorkGroupResponse>(
                Convert.ToString(Properties.GetApplicationProperty("WorkGroups", true)));
            var workGroups = workGroupData.WorkGroups;

            foreach (var workGroup in workGroups)
            {
                workGroup.IsShow = true;
            }

            workGroupData.WorkGroups = workGroups;

            Properties.SetApplicationProperty("WorkGroups", JsonConvert.SerializeObject(workGroupData), true);

            _workGroupData = workGroupData;
        }

        #endregion Private
    }
}
