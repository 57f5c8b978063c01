/*
 * Fetches the employees who can take a task, tracks which one is ticked, and sends a reassignment
 * to the service. EmpList holds the full fetched list and FilteredEmployees the rows currently
 * shown. A search replaces only the shown rows, while a selection change re-ticks rows in both.
 * SelectedEmployee starts as the task's current assignee, and the fetch starts on the next
 * main-thread turn after construction. The page hears of outcomes through "EmpListFetched" and
 * "ChangeAssigneeRes".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.ViewModel
{
    /// <summary>
    /// View model of SelectEmployeePage: the employees available for the task's work type, time
    /// and skills, and the (re)assignment of the task.
    /// </summary>
    public class SelectEmployeeViewModel : BaseViewModel
    {
        /// <summary>
        /// The task whose work type, times and needed skills form the availability request.
        /// </summary>
        private readonly TaskDetails _taskDetail;
        /// <summary>
        /// EmpList and FilteredEmployees are built from the same response, so they hold the same
        /// Employees instances and a tick set through one shows in the other.
        /// </summary>
        private ObservableCollection<Employees> _empList;
        private ObservableCollection<Employees> _filteredEmployees;
        private Employees _selectedEmployee;
        private bool _isListEmpty;

        public ICommand UpdateEmployeeCommand { get; set; }
        public ICommand UpdateSearchEmpDataCommand { get; set; }
        public ICommand ReassignTaskCommand { get; set; }

        public SelectEmployeeViewModel(TaskDetails taskDetail)
        {
            _taskDetail = taskDetail;
            // The current assignee starts as the selection, so the page can compare a tapped row
            // with it; an unassigned task starts with an empty, unticked selection.
            SelectedEmployee = new Employees
            {
                EmployeeId = taskDetail.EmployeeId,
                Name = taskDetail.EmployeeName,
                IsSelected = !string.IsNullOrEmpty(taskDetail.EmployeeId)
            };
            // UpdateEmployeeCommand takes no argument; the page sets SelectedEmployee first, and
            // the command then re-ticks the rows from it.
            UpdateEmployeeCommand = new Command(UpdateEmployeeList);
            UpdateSearchEmpDataCommand = new Command<List<Employees>>(GetSearchedEmployeeList);
            ReassignTaskCommand = new Command<AssignEmployeeRequest>(ReassignTask);
            // The fetch starts once the page constructor has subscribed to "EmpListFetched".
            Device.BeginInvokeOnMainThread(GetEmployees);
        }

        #region Properties

        public ObservableCollection<Employees> EmpList
        {
            get { return _empList; }
            set
            {
                _empList = value;
                OnPropertyChanged(nameof(EmpList));
            }
        }

        public ObservableCollection<Employees> FilteredEmployees
        {
            get { return _filteredEmployees; }
            set
            {
                _filteredEmployees = value;
                OnPropertyChanged(nameof(FilteredEmployees));
            }
        }

        public Employees SelectedEmployee
        {
            get { return _selectedEmployee; }
            set
            {
                _selectedEmployee = value;
                OnPropertyChanged(nameof(SelectedEmployee));
            }
        }

        public bool IsListEmpty
        {
            get { return _isListEmpty; }
            set
            {
                _isListEmpty = value;
                OnPropertyChanged(nameof(IsListEmpty));
            }
        }

        #endregion

        #region ServiceCall

        /// <summary>
        /// When offline, only a toast is shown; both lists stay null and no message is sent.
        /// </summary>
        private async void GetEmployees()
        {
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            await Task.Run(() => GetEmployeeList());
        }

        /// <summary>
        /// Same request as the task wizard's step 3, built from the task: its work type, needed
        /// skills and time. The current assignee comes back ticked.
        /// </summary>
        private void GetEmployeeList()
        {
            // Runs on a worker thread started by GetEmployees.
            Common.DisplayLoader(true);
            try
            {
                var employeeRequest = new GetEmployeeRequest
                {
                    AvailableFrom = $"{_taskDetail.From:yyyy-MM-ddTHH:mm:ss}",
                    AvailableUntil = $"{_taskDetail.Until:yyyy-MM-ddTHH:mm:ss}",
                    WorkTypeId = _taskDetail.WorkType?.Id,
                    SkillSubCategoryIds = _taskDetail.NeededSkillIds != null && _taskDetail.NeededSkillIds.Any() ? string.Join(",", _taskDetail.NeededSkillIds) : null
                };

                var response = ServiceManager.GetInstance().HttpRequest<GetEmployeeResponse>(SoapMethod.GetEmployees, employeeRequest, HttpMethod.GET);

                // A null response or Result throws here and lands in the catch, which shows the
                // service-unavailable toast.
                foreach (var employee in response.Result)
                {
                    // A row is ticked only when the assignee was ticked and the ids match, so an
                    // unassigned task shows no tick.
                    employee.IsSelected = SelectedEmployee.IsSelected && employee.EmployeeId.Equals(SelectedEmployee.EmployeeId);
                }
                // Two separate collections, so a search can replace the shown one without touching
                // the full list.
                EmpList = new ObservableCollection<Employees>(response.Result.ToList());
                FilteredEmployees = new ObservableCollection<Employees>(response.Result.ToList());
                IsListEmpty = !EmpList.Any();
                // Sent from the worker thread, unlike "ChangeAssigneeRes", which is moved to the
                // main thread.
                MessagingCenter.Send(this, "EmpListFetched", true);
            }
            catch (Exception ex)
            {
                Logger.Log("Error in employees", ex);
                Common.ShowToast(AppResource.ServiceIsNotAvailable, 2);
            }
            finally
            {
                Common.DisplayLoader(false);
            }
        }

        /// <summary>
        /// The request is built by the caller; this method only checks the network and runs the
        /// call.
        /// </summary>
        private async void ReassignTask(AssignEmployeeRequest assignRequest)
        {
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            await Task.Run(() => AssignEmployee(assignRequest));
        }

        /// <summary>
        /// "ChangeAssigneeRes" carries whether the service assigned the task.
        /// </summary>
        private void AssignEmployee(AssignEmployeeRequest assignRequest)
        {
            Common.DisplayLoader(true);
            bool isAssigned = false;
            try
            {
                var response = ServiceManager.GetInstance().HttpRequest<CommonResponse>(SoapMethod.AssignEmployee, assignRequest, HttpMethod.PUT);
                // Only a non-null response with Success set counts as assigned; an exception also
                // leaves it false.
                isAssigned = response != null && response.Success;
            }
            catch (Exception ex)
            {
                Logger.Log("Error in assign employee", ex);
            }
            finally
            {
                Common.DisplayLoader(false);
            }
            // Sent on the main thread whatever the outcome, so the page always hears back once the
            // call is made.
            Device.BeginInvokeOnMainThread(() => MessagingCenter.Send(this, "ChangeAssigneeRes", isAssigned));
        }

        #endregion

        #region Command Methods

        /// <summary>
        /// Only the employee matching SelectedEmployee keeps a tick, in the shown and the full list.
        /// </summary>
        private void UpdateEmployeeList()
        {
            // A new collection is built so the FilteredEmployees setter raises its change and the
            // list redraws.
            var updateEmpList = new ObservableCollection<Employees>();
            foreach (var emp in FilteredEmployees)
            {
                // With SelectedEmployee "7" ticked, only row "7" is ticked; if SelectedEmployee is
                // unticked, every shown row is cleared.
                emp.IsSelected = emp.EmployeeId.Equals(SelectedEmployee.EmployeeId) && SelectedEmployee.IsSelected;
                updateEmpList.Add(emp);
            }
            // Rows hidden by a search are unticked too, so a tick can't linger out of view;
            // Contains finds them because both lists share instances.
            foreach (var emp in EmpList.Where(emp => !FilteredEmployees.Contains(emp)))
            {
                emp.IsSelected = false;
            }
            FilteredEmployees = updateEmpList;
        }

        private void GetSearchedEmployeeList(List<Employees> empList)
        {
            // A null list is ignored. Otherwise the shown rows are replaced as given, with ticks
            // left untouched and EmpList unchanged.
            if (empList == null) return;
            FilteredEmployees = new ObservableCollection<Employees>(empList);
        }

        #endregion
    }
}
