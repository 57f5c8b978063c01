/*
 * Lets the user pick an employee for a task and assign the task to them. The page builds a
 * SelectEmployeeViewModel from the given task and binds to it. It shows the current assignee when
 * there is one. The view model and the list cells talk back to the page through MessagingCenter
 * messages. Tapping a row changes the selection and runs the view model's update command. The
 * apply button confirms the choice and sends a reassign request, and the result message either
 * pops the page or shows an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class SelectEmployeePage : ContentPage
    {
        private SelectEmployeeViewModel _oModel;
        /// <summary>
        /// The task being assigned. Its Id is the only entry in the reassign request.
        /// </summary>
        private TaskDetails _taskDetail = null;
        /// <summary>
        /// Cleared while a tap is handled so that taps arriving meanwhile are ignored. It is set
        /// back to true on every appearance.
        /// </summary>
        private bool _flagGesture = true;
        /// <summary>
        /// The constructor already subscribes, so the first OnAppearing must skip subscribing or
        /// each message would reach its handler twice.
        /// </summary>
        private bool _isFirstLoad = true;
        private IAnalyticsService _analytics;

        public SelectEmployeePage(TaskDetails taskDetail)
        {
            InitializeComponent ();
            _analytics = DependencyService.Get<IAnalyticsService>();
            _taskDetail = taskDetail;
            _oModel = new SelectEmployeeViewModel(taskDetail);
            BindingContext = _oModel;

            // With an existing assignee, the info row and separator show their name and work type.
            // Otherwise both stay hidden.
            if (taskDetail.Employee != null)
            {
                LayEmpInfo.IsVisible = true;
                LaySeparator.IsVisible = true;
                LblEmpValue.Text = taskDetail.Employee.FullName;
                LblWorkTypeValue.Text = taskDetail.WorkTypeName;
            }
            else
            {
                LayEmpInfo.IsVisible = false;
                LaySeparator.IsVisible = false;
            }

            MessagingCenter.Subscribe<SelectEmployeeViewModel, bool>(this, "ChangeAssigneeRes", ReassignComplete);
            MessagingCenter.Subscribe<EmployeeViewCell, bool>(this, "EmployeeDetails", OpenEmployeeDetails);
            MessagingCenter.Subscribe<SelectEmployeeViewModel, bool>(this, "EmpListFetched", EmpListFetched);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            _flagGesture = true;
            // OnDisappearing removes all three subscriptions, so each later appearance must add
            // them again.
            if (!_isFirstLoad)
            {
                MessagingCenter.Subscribe<SelectEmployeeViewModel, bool>(this, "ChangeAssigneeRes", ReassignComplete);
                MessagingCenter.Subscribe<EmployeeViewCell, bool>(this, "EmployeeDetails", OpenEmployeeDetails);
                MessagingCenter.Subscribe<SelectEmployeeViewModel, bool>(this, "EmpListFetched", EmpListFetched);
            }
            else
            {
                _isFirstLoad = false;
            }

            _analytics.Track(EnumAnalytics.SelectEmployeePage, _taskDetail != null ? "ReAssign Task Page" : "Assign Task Page");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Unsubscribing means none of these handlers run while the page is off screen.
            MessagingCenter.Unsubscribe<SelectEmployeeViewModel, bool>(this, "ChangeAssigneeRes");
            MessagingCenter.Unsubscribe<EmployeeViewCell, bool>(this, "EmployeeDetails");
            MessagingCenter.Unsubscribe<SelectEmployeeViewModel, bool>(this, "EmpListFetched");

            _analytics.Track(EnumAnalytics.SelectEmployeePage, _taskDetail != null ? "ReAssign Task Page" : "Assign Task Page");
        }

        void ListItem_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (!_flagGesture)
                return;

            // The tap is handled on the main thread with the loader shown.
            Device.BeginInvokeOnMainThread(() => {
                Common.DisplayLoader(true);
                _flagGesture = false;
                var employee = e.Item as Employees;

                if (employee == null)
                    return;

                // Tapping the employee who is already selected skips the reselection but still
                // runs the update command below.
                if (employee != null && !employee.EmployeeId.Equals(_oModel.SelectedEmployee.EmployeeId))
                {
                    // Takes the EmpList entry whose EmployeeId matches the tapped item, as long as
                    // the tapped item is not already marked selected.
                    _oModel.SelectedEmployee = _oModel.EmpList.First(emp => emp.EmployeeId.Equals(employee.EmployeeId) && !employee.IsSelected);
                    if (_oModel.SelectedEmployee != null)
                    {
                        _oModel.SelectedEmployee.IsSelected = true;
                    }
                }

                _oModel.UpdateEmployeeCommand.Execute(null);
                // Clearing SelectedItem removes the row highlight left by the tap.
                listEmployees.SelectedItem = null;

                _flagGesture = true;
                Common.DisplayLoader(false);
            });
        }

        /// <summary>
        /// Matches case-insensitively on a substring of full name, function name or department
        /// name, using the trimmed keyword. For example, "sal" matches a department named "Sales".
        /// An empty keyword matches every employee.
        /// </summary>
        void SearchTask_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            string keyword = searchItems.Text;
            if (_oModel.EmpList != null)
            {
                var filteredTask = _oModel.EmpList.Where(p =>
                    p.FullName.ToLower().Contains(keyword.ToLower().Trim()) || (p.Function != null && p.Function.Name.ToLower().Contains(keyword.ToLower().Trim())) || (p.Department != null && p.Department.Name.ToLower().Contains(keyword.ToLower().Trim())));

                // Only the filtered copy goes to the view model and EmpList is left as it is, so
                // clearing the box brings back the full list.
                _oModel.UpdateSearchEmpDataCommand.Execute(filteredTask.ToList());
            }
        }

        private async void ButtonApply_OnClicked(object sender, EventArgs e)
        {
            // Answering No sends nothing, but the analytics event below is still tracked.
            bool reassignConfirm = await DisplayAlert(AppResource.AssignTask, AppResource.AssignThisTask + " " + _oModel.SelectedEmployee.FullName + " ? ",AppResource.Yes, AppResource.No);
            if (reassignConfirm)
            {
                var taskList = new List<string>() { _taskDetail.Id };
                AssignEmployeeRequest reassignReq = new AssignEmployeeRequest() { EmployeeId = _oModel.SelectedEmployee.EmployeeId, EmployeeTaskIds = taskList };
                _oModel.ReassignTaskCommand.Execute(reassignReq);
            }

            _analytics.Track(EnumAnalytics.SelectEmployeePage, _taskDetail != null ? "ReAssign Task Page" : "Assign Task Page", "Assigned Task");
        }

        /// <summary>
        /// An empty list hides the apply toolbar item, the search bar and the assignee info.
        /// </summary>
        void EmpListFetched(SelectEmployeeViewModel arg1, bool arg2)
        {
            if (_oModel.IsListEmpty)
            {
                Device.BeginInvokeOnMainThread(() => {
                    ToolbarItems.Remove(ToolApply);
                    stackSearch.IsVisible = false;
                    LayEmpInfo.IsVisible = false;
                    LaySeparator.IsVisible = false;
                });
            }
        }

        void OpenEmployeeDetails(EmployeeViewCell arg1, bool arg2)
        {
            // Shows the details of the employee carried by the cell that sent the message.
            Navigation.PushModalAsync(new EmployeeDetailsPage(arg1.SelectedEmployee));
        }

        private async void ReassignComplete(SelectEmployeeViewModel arg1, bool result)
        {
            if (result)
            {
                // With an UnassignedTaskListPage at the root, the page below is updated. If there
                // are more than two pages and the second is a SearchPage, that page is told about
                // the assignment. Otherwise the root list is flagged to reload only its list.
                if (Navigation.NavigationStack[0].GetType() == typeof(UnassignedTaskListPage))
                {
                    if(Navigation.NavigationStack.Count > 2 && Navigation.NavigationStack[1].GetType() == typeof(SearchPage))
                    {
                        (Navigation.NavigationStack[1] as SearchPage).AssignedEmployee();
                    }
                    else
                    {
                        (Navigation.NavigationStack[0] as UnassignedTaskListPage).IsReloadData = true;
                        (Navigation.NavigationStack[0] as UnassignedTaskListPage).IsOnlyRefreshList = true;
                    }
                }

                // Returns to the previous page only on success. On failure the page stays so the
                // user can try again after the error.
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert(AppResource.Error, AppResource.TaskSaveError, null, AppResource.Ok);
            }
        }
    }
}
