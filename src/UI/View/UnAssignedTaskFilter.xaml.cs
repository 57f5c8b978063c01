/*
 * Filter page for the unassigned task list. It loads saved filter settings from application
 * properties into check boxes, sort radios and from/to date labels, lets the user change them, and
 * writes them back on Apply or Reset. Check and radio state is held in each control's StyleId as
 * the string of Number.One or Number.Zero. ButtonApply_OnClicked turns those markers into
 * TaskStatusFilter, TaskLinkFilter and TaskTimeSort values. Work groups come from the JSON stored
 * under WorkGroupsUnAssigned, narrowed to groups the current employee is responsible for. The page
 * signals the list page at the root of the navigation stack through its IsOnlyRefreshList and
 * IsReloadData flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using Newtonsoft.Json;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ExtensionMethod = BELLERA.BRIRITRO.TaskFlow.Core.ExtensionMethod;
//// ReSharper disable ReturnTypeCanBeEnumerable.Global

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class UnAssignedTaskFilter : ContentPage
    {
        /// <summary>
        /// One recognizer is shared by all five check-box stacks, and TgrCheckBox_Tapped tells them
        /// apart by the sender.
        /// </summary>
        private readonly TapGestureRecognizer _tgrCheckBox;
        /// <summary>
        /// Shared by the ascending and descending stacks; TgrRadio_Tapped tells them apart by the
        /// stack's StyleId, "Asc" or "Des".
        /// </summary>
        private readonly TapGestureRecognizer _tgrRadio;
        private readonly TapGestureRecognizer _tgrFromDate;
        private readonly TapGestureRecognizer _tgrToDate;
        private readonly WorkGroupListViewModel _oModel;
        /// <summary>
        /// Set by a work group tap or an accepted date prompt; Apply and Reset then also set
        /// IsReloadData on the list page.
        /// </summary>
        private bool _shouldReloadData;
        private int _previousMyTaskValue;
        /// <summary>
        /// Lets ListItem_OnItemTapped ignore a tap while the previous one is still being handled.
        /// </summary>
        private bool _flagGesture;
        /// <summary>
        /// Mirrors LblToTime; the pickers re-read the label before use, so the label text is what
        /// counts.
        /// </summary>
        private DateTime _toDateTime;
        private DateTime _fromDateTime;
        /// <summary>
        /// Work groups edited on this page; Apply serializes this object back to
        /// WorkGroupsUnAssigned.
        /// </summary>
        private GetWorkGroupResponse _workGroupData;
        public List<WorkGroup> WorkGroupList { get; set; }
        public HomePage View { get; set; }
        private IAnalyticsService _analytics;

        public UnAssignedTaskFilter()
        {
            _tgrCheckBox = new TapGestureRecognizer();
            _tgrRadio = new TapGestureRecognizer();
            _tgrFromDate = new TapGestureRecognizer();
            _tgrToDate = new TapGestureRecognizer();
            _shouldReloadData = false;
            _previousMyTaskValue = 0;
            _flagGesture = true;
            InitializeComponent();
            _analytics = DependencyService.Get<IAnalyticsService>();
            _oModel = new WorkGroupListViewModel(true);
            BindingContext = _oModel;
            // The constructor relies on WorkGroupsUnAssigned already holding a
            // GetWorkGroupResponse as JSON text.
            var workGroups = JsonConvert.DeserializeObject<GetWorkGroupResponse>(Convert.ToString(Properties.GetApplicationProperty("WorkGroupsUnAssigned", true)));
            var processData = new List<WorkGroup>();

            // SelectMany yields a work group once for each matching responsible, so Distinct keeps
            // each group once in processData.
            foreach (var workGroup in
                workGroups.WorkGroups.SelectMany(workGroup => workGroup.Responsibles.Where(responsibility => responsibility.EmployeeId.Equals(App.Employee.EmployeeId)), (workGroup, responsibility) => workGroup).Distinct())
            {
                processData.Add(workGroup);
            }

            // The response keeps only the employee's groups, and because Apply writes
            // _workGroupData back, the saved JSON then holds just these groups.
            workGroups.WorkGroups = processData;
            _workGroupData = workGroups;
            StckRootPlannerOption.IsVisible = App.UserType == UserType.Planner;
            _tgrCheckBox.Tapped += TgrCheckBox_Tapped;
            stackChkTaskTodo.GestureRecognizers.Add(_tgrCheckBox);
            stackChkTaskComplete.GestureRecognizers.Add(_tgrCheckBox);
            stackChkTaskBooking.GestureRecognizers.Add(_tgrCheckBox);
            stackChkTaskRental.GestureRecognizers.Add(_tgrCheckBox);
            stackChkTaskOthers.GestureRecognizers.Add(_tgrCheckBox);
            _tgrRadio.Tapped += TgrRadio_Tapped;
            stackRdTaskSortAsc.GestureRecognizers.Add(_tgrRadio);
            stackRdTaskSortDes.GestureRecognizers.Add(_tgrRadio);
            _tgrFromDate.Tapped += OpenFromTimePicker;
            LblFromTime.GestureRecognizers.Add(_tgrFromDate);
            _tgrToDate.Tapped += OpenToTimePicker;
            LblToTime.GestureRecognizers.Add(_tgrToDate);
            // Only the first letter of the resource text stays upper case, so "FROM" becomes
            // "From"; an empty resource string would make First() throw.
            LblFromTitle.Text = $"{AppResource.FromCaps.First().ToString().ToUpper() + AppResource.FromCaps.Substring(1).ToLower()}";
            LblToTitle.Text = $"{AppResource.ToCaps.First().ToString().ToUpper() + AppResource.ToCaps.Substring(1).ToLower()}";
            // Runs after InitializeComponent because it writes to the XAML controls.
            SetRefineCriteria();
        }

        /// <summary>
        /// Restores defaults: all statuses and link types, ascending sort, and today 00:00 to
        /// 23:59:59. They are written straight into the properties and the controls without leaving
        /// the page.
        /// </summary>
        public void Reset(object sender, EventArgs e)
        {
            Properties.SetApplicationProperty("TaskStatusFilterUnAssigned", Convert.ToString((int)TaskStatusFilter.All), false);
            Properties.SetApplicationProperty("TaskLinkFilterUnAssigned", Convert.ToString((int)TaskLinkFilter.All), false);
            Properties.SetApplicationProperty("TaskTimeSortUnAssigned", Convert.ToString((int)TaskTimeSort.Ascending), false);
            Properties.SetApplicationProperty("TaskLinkBookingUnAssigned", 1, false);
            Properties.SetApplicationProperty("TaskLinkRentalUnAssigned", 1, false);
            Properties.SetApplicationProperty("TaskLinkOtherUnAssigned", 1, false);
            Properties.SetApplicationProperty("UnassignedFromTime", DateTime.Today, false);
            // The to time is one second before midnight; shown in "hh:mm tt" it reads 11:59 PM, so
            // the seconds are lost once a picker parses the label back.
            Properties.SetApplicationProperty("UnassignedToTime", DateTime.Today.AddDays(1).AddSeconds(-1), false);
            ((UnassignedTaskListPage)Navigation.NavigationStack[0]).IsReloadData = _previousMyTaskValue != 1;
            // Passing the ascending stack selects ascending; if ascending is already selected, the
            // handler leaves the images as they are.
            TgrRadio_Tapped(stackRdTaskSortAsc, null);
            // Every box is marked checked to match the per-type flags of 1 saved above.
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
            LblFromTime.Text = string.Format("{0:dd/MM/yyyy hh:mm tt}", DateTime.Today);
            LblToTime.Text = string.Format("{0:dd/MM/yyyy hh:mm tt}", DateTime.Today.AddDays(1).AddSeconds(-1));
            // Also reloads all work groups with IsShow set to true.
            ResetWorkGroupSelection();
            _oModel.UpdateCommand.Execute(null);
            _analytics.Track(EnumAnalytics.UnAssignedTaskFilter, "UnAssignedTask filter reset", "Reset");

            // The root page must be an UnassignedTaskListPage: the direct casts in this method
            // throw InvalidCastException otherwise, while this pattern match just skips.
            if (Navigation.NavigationStack[0] is UnassignedTaskListPage unassignedTaskListPage) unassignedTaskListPage.IsOnlyRefreshList = true;

            // Reset does not clear _shouldReloadData, so an earlier work group or date change
            // still forces a reload.
            if (_shouldReloadData)
            {
                ((UnassignedTaskListPage)Navigation.NavigationStack[0]).IsReloadData = true;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _analytics.Track(EnumAnalytics.UnAssignedTaskFilter);
            // The log entry is written only while event tracing is switched on.
            if (App.EventLogManager.IsStartTracingEvents) App.EventLogManager.AddLog(TracingEvent.SCREEN_OPEN, "UnAssignedTask Filter Page");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (App.EventLogManager.IsStartTracingEvents) App.EventLogManager.AddLog(TracingEvent.SCREEN_CLOSE, "UnAssignedTask Filter Page");
        }

        /// <summary>
        /// Restores the controls from the saved properties; called once from the constructor.
        /// </summary>
        private void SetRefineCriteria()
        {
            stackTaskCriteria.IsVisible = true;
            var statusfilter = (TaskStatusFilter)Convert.ToInt32(Properties.GetApplicationProperty("TaskStatusFilterUnAssigned", false));
            var linkfilter = (TaskLinkFilter)Convert.ToInt32(Properties.GetApplicationProperty("TaskLinkFilterUnAssigned", false));
            var tasktimesort = (TaskTimeSort)Convert.ToInt32(Properties.GetApplicationProperty("TaskTimeSortUnAssigned", false));

            // Confirmed and Refused leave the status boxes as the XAML sets them; any value
            // outside the enum throws ArgumentOutOfRangeException.
            switch (statusfilter)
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
            // The link boxes are restored from the three per-type flags, not from TaskLinkFilter.
            // Apply maps two checked types to All, which would otherwise look the same as three.
            stackChkTaskBooking.StyleId = Convert.ToString(Properties.GetApplicationProperty("TaskLinkBookingUnAssigned", false));
            imageChkTaskBooking.Source = Convert.ToInt32(Properties.GetApplicationProperty("TaskLinkBookingUnAssigned", false)) == 1 ? "icn_checked.png" : "icn_unchecked.png";
            stackChkTaskRental.StyleId = Convert.ToString(Properties.GetApplicationProperty("TaskLinkRentalUnAssigned", false));
            imageChkTaskRental.Source = Convert.ToInt32(Properties.GetApplicationProperty("TaskLinkRentalUnAssigned", false)) == 1 ? "icn_checked.png" : "icn_unchecked.png";
            stackChkTaskOthers.StyleId = Convert.ToString(Properties.GetApplicationProperty("TaskLinkOtherUnAssigned", false));
            imageChkTaskOthers.Source = Convert.ToInt32(Properties.GetApplicationProperty("TaskLinkOtherUnAssigned", false)) == 1 ? "icn_checked.png" : "icn_unchecked.png";

            // Values other than the two listed leave both radio images untouched.
            switch (tasktimesort)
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

            // Reset and the pickers store a DateTime rather than the formatted string, so
            // ParseExact can fail and Convert.ToDateTime is the fallback.
            try
            {
                _toDateTime = DateTime.ParseExact(Convert.ToString(Properties.GetApplicationProperty("UnassignedToTime", false)), "dd/MM/yyyy hh:mm tt",
                    null);
            }
            catch (Exception)
            {
                _toDateTime = Convert.ToDateTime(Properties.GetApplicationProperty("UnassignedToTime", false));
            }

            try
            {
                _fromDateTime = DateTime.ParseExact(Convert.ToString(Properties.GetApplicationProperty("UnassignedFromTime", false)), "dd/MM/yyyy hh:mm tt",
                    null);
            }
            catch (Exception)
            {
                _fromDateTime = Convert.ToDateTime(Properties.GetApplicationProperty("UnassignedFromTime", false));
            }

            // Labels use the same format that the pickers parse back with ParseExact.
            LblFromTime.Text = $"{_fromDateTime:dd/MM/yyyy hh:mm tt}";
            LblToTime.Text = $"{_toDateTime:dd/MM/yyyy hh:mm tt}";
        }

        /// <summary>
        /// The selection marker sits in the StyleId of the image at Children[1] of each stack.
        /// ButtonApply_OnClicked reads it through imageRdTaskSortAsc, so the layout must keep that
        /// image at index 1.
        /// </summary>
        private void TgrRadio_Tapped(object sender, EventArgs e)
        {
            var stackRadio = sender as StackLayout;
            Image radioAsc = null;
            Image radioDes = null;
            radioAsc = stackRdTaskSortAsc.Children[1] as Image;
            radioDes = stackRdTaskSortDes.Children[1] as Image;
            // Acts only when the tapped option is not yet selected, so tapping the selected option
            // does nothing and one option always stays selected.
            if (stackRadio.StyleId == "Asc" && radioAsc.StyleId == Convert.ToString((int)Number.Zero))
            {
                radioAsc.Source = "icn_check.png";
                radioAsc.StyleId = Convert.ToString((int)Number.One);
                radioDes.Source = null;
                radioDes.StyleId = Convert.ToString((int)Number.Zero);
            }
            else if (stackRadio.StyleId == "Des" && radioDes.StyleId == Convert.ToString((int)Number.Zero))
            {
                radioAsc.Source = null;
                radioAsc.StyleId = Convert.ToString((int)Number.Zero);
                radioDes.Source = "icn_check.png";
                radioDes.StyleId = Convert.ToString((int)Number.One);
            }
        }

        private void TgrCheckBox_Tapped(object sender, EventArgs e)
        {
            var stackCheckBox = sender as StackLayout;
            // The guard looks only at the other boxes in the tapped box's group. If they are all
            // unchecked, the tapped box is the last checked one and the tap is refused with a
            // toast; for example, with Rental and Others unchecked, tapping Booking is refused.
            if ((stackCheckBox == stackChkTaskTodo && stackChkTaskComplete.StyleId == Convert.ToString((int)Number.Zero))
                || (stackCheckBox == stackChkTaskComplete && stackChkTaskTodo.StyleId == Convert.ToString((int)Number.Zero))
                || (stackCheckBox == stackChkTaskBooking && stackChkTaskOthers.StyleId == Convert.ToString((int)Number.Zero) && stackChkTaskRental.StyleId == Convert.ToString((int)Number.Zero))
                || (stackCheckBox == stackChkTaskOthers && stackChkTaskRental.StyleId == Convert.ToString((int)Number.Zero) && stackChkTaskBooking.StyleId == Convert.ToString((int)Number.Zero))
                || (stackCheckBox == stackChkTaskRental && stackChkTaskBooking.StyleId == Convert.ToString((int)Number.Zero) && stackChkTaskOthers.StyleId == Convert.ToString((int)Number.Zero)))
            {
                Common.ShowToast(AppResource.AtleastOneOptionMustBeSelected, 2);
            }
            else
            {
                // As with the radios, the check image must be Children[1] of the tapped stack.
                var imageCheck = (sender as StackLayout).Children[1] as Image;
                if (stackCheckBox.StyleId == Convert.ToString((int)Number.One))
                {
                    imageCheck.Source = "icn_unchecked.png";
                    stackCheckBox.StyleId = Convert.ToString((int)Number.Zero);
                }
                else
                {
                    imageCheck.Source = "icn_checked.png";
                    stackCheckBox.StyleId = Convert.ToString((int)Number.One);
                }
            }
        }


        /// <summary>
        /// Turns the markers into saved filter values, flags the list page for refresh, saves the
        /// work groups and closes the page.
        /// </summary>
        private void ButtonApply_OnClicked(object sender, EventArgs e)
        {
            var statusfilter = TaskStatusFilter.All;
            var linkfilter = TaskLinkFilter.All;
            TaskTimeSort tasktimesort;

            if (stackChkTaskTodo.StyleId == Convert.ToString((int)Number.One) && stackChkTaskComplete.StyleId == Convert.ToString((int)Number.One) ||
                (stackChkTaskTodo.StyleId == Convert.ToString((int)Number.Zero) && stackChkTaskComplete.StyleId == Convert.ToString((int)Number.Zero)))
                statusfilter = TaskStatusFilter.All;
            else if (stackChkTaskTodo.StyleId == Convert.ToString((int)Number.One) && stackChkTaskComplete.StyleId == Convert.ToString((int)Number.Zero))
                statusfilter = TaskStatusFilter.Todo;
            else if (stackChkTaskTodo.StyleId == Convert.ToString((int)Number.Zero) && stackChkTaskComplete.StyleId == Convert.ToString((int)Number.One))
                statusfilter = TaskStatusFilter.Completed;

            // All three link types or none give All, and exactly one gives that type. Two checked,
            // such as Booking and Rental without Others, match no branch and keep the default All,
            // while the per-type flags saved below still record both.
            if (stackChkTaskBooking.StyleId == Convert.ToString((int)Number.One) && stackChkTaskRental.StyleId == Convert.ToString((int)Number.One) && stackChkTaskOthers.StyleId == Convert.ToString((int)Number.One) ||
                (stackChkTaskBooking.StyleId == Convert.ToString((int)Number.Zero) && stackChkTaskRental.StyleId == Convert.ToString((int)Number.Zero) && stackChkTaskOthers.StyleId == Convert.ToString((int)Number.Zero)))
                linkfilter = TaskLinkFilter.All;
            else if (stackChkTaskBooking.StyleId == Convert.ToString((int)Number.One) && stackChkTaskRental.StyleId == Convert.ToString((int)Number.Zero) && stackChkTaskOthers.StyleId == Convert.ToString((int)Number.Zero))
                linkfilter = TaskLinkFilter.Bookings;
            else if (stackChkTaskBooking.StyleId == Convert.ToString((int)Number.Zero) && stackChkTaskRental.StyleId == Convert.ToString((int)Number.One) && stackChkTaskOthers.StyleId == Convert.ToString((int)Number.Zero))
                linkfilter = TaskLinkFilter.Rentals;
            else if (stackChkTaskBooking.StyleId == Convert.ToString((int)Number.Zero) && stackChkTaskOthers.StyleId == Convert.ToString((int)Number.One) && stackChkTaskRental.StyleId == Convert.ToString((int)Number.Zero))
                linkfilter = TaskLinkFilter.Others;

            // Any marker other than Number.One on the ascending image means descending.
            if (imageRdTaskSortAsc.StyleId == Convert.ToString((int)Number.One))
                tasktimesort = TaskTimeSort.Ascending;
            else
                tasktimesort = TaskTimeSort.Descedning;

            Properties.SetApplicationProperty("TaskStatusFilterUnAssigned", Convert.ToString((int)statusfilter), false);
            Properties.SetApplicationProperty("TaskLinkFilterUnAssigned", Convert.ToString((int)linkfilter), false);
            Properties.SetApplicationProperty("TaskTimeSortUnAssigned", Convert.ToString((int)tasktimesort), false);
            // StyleId is parsed as an int here, and SetRefineCriteria later reads these per-type
            // flags back.
            Properties.SetApplicationProperty("TaskLinkBookingUnAssigned", Convert.ToInt32(stackChkTaskBooking.StyleId), false);
            Properties.SetApplicationProperty("TaskLinkRentalUnAssigned", Convert.ToInt32(stackChkTaskRental.StyleId), false);
            Properties.SetApplicationProperty("TaskLinkOtherUnAssigned", Convert.ToInt32(stackChkTaskOthers.StyleId), false);

            _analytics.Track(EnumAnalytics.UnAssignedTaskFilter, "UnAssignedTask filter applied", "Applied");
            _analytics.Track(EnumAnalytics.UnAssignedTaskFilter, "UnAssignedTask status filter", statusfilter.GetDescription());


            ((UnassignedTaskListPage)Navigation.NavigationStack[0]).IsOnlyRefreshList = true;
            // Without a work group or date change, the list page only gets IsOnlyRefreshList.
            if (_shouldReloadData)
            {
                ((UnassignedTaskListPage)Navigation.NavigationStack[0]).IsReloadData = true;
            }

            // Saves the employee-filtered list with its IsShow flags, replacing the stored JSON.
            Properties.SetApplicationProperty("WorkGroupsUnAssigned", JsonConvert.SerializeObject(_workGroupData), true);
            // PopAsync is not awaited, so the method returns before the page is gone.
            Navigation.PopAsync();
        }
        /// <summary>
        /// Toggles a work group's IsShow flag but refuses to hide the last shown group.
        /// </summary>
        private void ListItem_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (!_flagGesture) return;
            _flagGesture = false;
            _analytics.Track(EnumAnalytics.UnAssignedTaskFilter, "Workgroup Changed");
            var workGroup = e.Item as WorkGroup;
            if (workGroup.IsShow)
            {
                // The count runs over _workGroupData; if the tapped group is the only shown one, a
                // toast is shown and the flag stays, though the sync below still runs.
                if (_workGroupData.WorkGroups.Count(wg => wg.IsShow) > 1)
                {
                    workGroup.IsShow = !workGroup.IsShow;
                }
                else
                {
                    Common.ShowToast(AppResource.AtleastOneOptionMustBeSelected, 2);
                }
            }
            else
            {
                workGroup.IsShow = !workGroup.IsShow;
            }

            var workgroups = _workGroupData.WorkGroups;

            // Copies the new flag onto every entry of _workGroupData with the same Id, so the
            // saved data follows the tapped item even when the list shows a separate instance.
            foreach (var wg in workgroups.Where(wgroup => wgroup.Id == workGroup.Id))
            {
                wg.IsShow = workGroup.IsShow;
            }

            _workGroupData.WorkGroups = workgroups;
            _oModel.UpdateCommand.Execute(_workGroupData.WorkGroups);
            _flagGesture = true;
            // Clearing the selection removes the highlight from the tapped row.
            listWorkGroup.SelectedItem = null;
            // Set even when hiding was refused.
            _shouldReloadData = true;
        }


        /// <summary>
        /// Marks every stored work group shown, saves them back and makes them the page's working
        /// data. Unlike the constructor, this does not filter by responsible employee, so the
        /// stored list is used as it is.
        /// </summary>
        private void ResetWorkGroupSelection()
        {
            var processData = JsonConvert.DeserializeObject<GetWorkGroupResponse>(Convert.ToString(Properties.GetApplicationProperty("WorkGroupsUnAssigned", true)));
            var InitialWorkGroup = processData.WorkGroups;
            foreach (var workGroup in InitialWorkGroup) workGroup.IsShow = true;
            processData.WorkGroups = InitialWorkGroup;
            Properties.SetApplicationProperty("WorkGroupsUnAssigned", JsonConvert.SerializeObject(processData), true);
            _workGroupData = processData;
        }

        /// <summary>
        /// To date filter control.
        /// </summary>
        /// <param name="sender">Parent class object.</param>
        /// <param name="e">Event class object.</param>
        private async void OpenToTimePicker(object sender, EventArgs e)
        {
            // The starting value comes from the label, so a Reset that only rewrote the label is
            // picked up here.
            _toDateTime = DateTime.ParseExact(LblToTime.Text, "dd/MM/yyyy hh:mm tt", null);
            string tempTime = $"{_toDateTime:dd/MM/yyyy hh:mm tt}";

            var dateResult = await UserDialogs.Instance.DatePromptAsync(string.Empty, _toDateTime == DateTime.MinValue ? DateTime.Now : _toDateTime);

            if (dateResult.Ok)
            {
                // Raised as soon as a date is accepted, even if the checks below then reject it.
                _shouldReloadData = true;
                tempTime = $"{dateResult.SelectedDate:dd/MM/yyyy}";

                // A date before the from date is refused before the time is asked for; label,
                // field and property then keep their old values.
                if (dateResult.SelectedDate < _fromDateTime.Date)
                {
                    Common.ShowToast(AppResource.DateRangeValidation2, 2);
                    return;
                }

                var timeResult = await UserDialogs.Instance.TimePromptAsync(string.Empty, _toDateTime == DateTime.MinValue ? DateTime.Now.TimeOfDay : _toDateTime.TimeOfDay);
                if (timeResult.Ok)
                {
                    // TimeSpan has no "tt" specifier, so the picked time is placed on DateTime's
                    // first day to format it; 14:30 becomes "02:30 PM".
                    var time = new DateTime(timeResult.SelectedTime.Ticks);
                    tempTime = $"{tempTime} {string.Format("{0:hh:mm tt}", time)}";
                    // The full value is checked too: with from at 09:00 AM on the same day, a
                    // picked 08:30 AM is refused.
                    if (DateTime.ParseExact(tempTime, "dd/MM/yyyy hh:mm tt", null).Ticks < _fromDateTime.Ticks)
                    {
                        Common.ShowToast(AppResource.DateRangeValidation2, 2);
                        return;
                    }
                }
                else
                    tempTime = _toDateTime == DateTime.MinValue ? DateTime.Now.ToString("dd/MM/yyyy hh:mm tt") : _toDateTime.ToString("dd/MM/yyyy hh:mm tt");
            }
            else
                tempTime = string.IsNullOrEmpty(tempTime) ? DateTime.Now.ToString("dd/MM/yyyy hh:mm tt") : tempTime;

            LblToTime.Text = tempTime;
            _toDateTime = DateTime.ParseExact(tempTime, "dd/MM/yyyy hh:mm tt", null);
            // Saved immediately as a DateTime, without waiting for Apply.
            Properties.SetApplicationProperty("UnassignedToTime", _toDateTime, false);
        }

        /// <summary>
        /// From date filter control.
        /// </summary>
        /// <param name="sender">Parent class object.</param>
        /// <param name="e">Event class object.</param>
        private async void OpenFromTimePicker(object sender, EventArgs e)
        {
            // Follows the same prompt flow as OpenToTimePicker, starting from LblFromTime.
            _fromDateTime = DateTime.ParseExact(LblFromTime.Text, "dd/MM/yyyy hh:mm tt", null);
            string tempTime = $"{_fromDateTime:dd/MM/yyyy hh:mm tt}";
            var dateResult = await UserDialogs.Instance.DatePromptAsync(string.Empty, _fromDateTime == DateTime.MinValue ? DateTime.Now : _fromDateTime);

            if (dateResult.Ok)
            {
                _shouldReloadData = true;
                tempTime = $"{dateResult.SelectedDate:dd/MM/yyyy}";

                var timeResult = await UserDialogs.Instance.TimePromptAsync(string.Empty, _fromDateTime == DateTime.MinValue ? DateTime.Now.TimeOfDay : _fromDateTime.TimeOfDay);
                if (timeResult.Ok)
                {
                    // The TimeSpan is placed on DateTime's first day so it can be formatted with
                    // "tt".
                    var time = new DateTime(timeResult.SelectedTime.Ticks);
                    tempTime = $"{tempTime} {string.Format("{0:hh:mm tt}", time)}";
                }
                else
                    tempTime = _fromDateTime == DateTime.MinValue ? DateTime.Now.ToString("dd/MM/yyyy hh:mm tt") : _fromDateTime.ToString("dd/MM/yyyy hh:mm tt");
            }
            else
                tempTime = string.IsNullOrEmpty(tempTime) ? DateTime.Now.ToString("dd/MM/yyyy hh:mm tt") : tempTime;

            LblFromTime.Text = tempTime;
            _fromDateTime = DateTime.ParseExact(tempTime, "dd/MM/yyyy hh:mm tt", null);
            // Saved immediately as a DateTime, without waiting for Apply.
            Properties.SetApplicationProperty("UnassignedFromTime", _fromDateTime, false);
        }
    }
}
