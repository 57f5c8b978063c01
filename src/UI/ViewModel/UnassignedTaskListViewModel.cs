using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.ViewModel
{
    /// <summary>
    /// View model of the unassigned task list: the tasks of the stored visibility range, grouped
    /// by work group.
    /// </summary>
    public class UnassignedTaskListViewModel : BaseViewModel
    {
        private ObservableCollection<GroupListTask> _tasksList;

        public UnassignedTaskListViewModel()
        {
            GetData = new Command(LoadData);
            FilterData = new Command(ApplyFilter);
        }

        /// <summary>
        /// Loads the unassigned tasks from the service, then filters them.
        /// </summary>
        public ICommand GetData { get; set; }

        /// <summary>
        /// Filters and groups the tasks last loaded again, with the stored filter keys.
        /// </summary>
        public ICommand FilterData { get; set; }

        /// <summary>
        /// The unfiltered task response.
        /// </summary>
        public TaskListResponse TaskList { get; set; }

        public ObservableCollection<GroupListTask> TasksList
        {
            get { return _tasksList; }
            set
            {
                _tasksList = value;
                OnPropertyChanged(nameof(TasksList));
            }
        }

        private void LoadData()
        {
            Common.DisplayLoader(true);
            try
            {
                var request = new TaskListRequest
                {
                    From = string.Format("{0:yyyy-MM-ddTHH:mm:ss}", GetStoredTime("UnassignedFromTime")),
                    Until = string.Format("{0:yyyy-MM-ddTHH:mm:ss}", GetStoredTime("UnassignedToTime")),
                    WorkGroups = Common.GetSelctedWorkGroups(true),
                    AssignType = (int)AssigneType.UnAssigned
                };
                TaskList = ServiceManager.GetInstance().HttpRequest<TaskListResponse>(SoapMethod.GetTaskList, request);
                if (TaskList == null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Common.ShowToast(Common.IsNetworkAvailable() ? AppResource.ServiceIsNotAvailable : AppResource.NoInternet, 2);
                    });
                }
                ApplyFilter();
            }
            catch (Exception ex)
            {
                Logger.Log("Error in UnassignedTaskListViewModel GetData : ", ex);
            }
            finally
            {
                Common.DisplayLoader(false);
            }
        }

        /// <summary>
        /// The stored time is "dd/MM/yyyy hh:mm tt" text or a DateTime, as the filter page reads
        /// it.
        /// </summary>
        private static DateTime GetStoredTime(string key)
        {
            try
            {
                return DateTime.ParseExact(Convert.ToString(Properties.GetApplicationProperty(key, false)), "dd/MM/yyyy hh:mm tt", null);
            }
            catch (Exception)
            {
                return Convert.ToDateTime(Properties.GetApplicationProperty(key, false));
            }
        }

        /// <summary>
        /// Filters the tasks as the assigned list does, with the unassigned keys, then groups the
        /// tasks without an employee by work group, in the status order of each group's first
        /// task.
        /// </summary>
        private void ApplyFilter()
        {
            try
            {
                var tasks = TaskList == null ? new List<TaskDetails>() : TaskflowMainPageViewModel.FilterTaskList(TaskList.EmployeeTasks, true);
                var taskSortTime = Convert.ToInt32(Properties.GetApplicationProperty("TaskTimeSortUnAssigned", false));
                var orderedTasks = tasks.Where(task => task.WorkType?.WorkGroup != null && string.IsNullOrEmpty(task.EmployeeId)).OrderBy(task => task.Status).ToList();

                var groups = new ObservableCollection<GroupListTask>();
                foreach (var workGroupName in orderedTasks.Select(task => task.WorkType.WorkGroup.Name).Distinct())
                {
                    var newGroup = new GroupListTask(workGroupName);
                    var child = orderedTasks.Where(task => task.WorkType.WorkGroup.Name == workGroupName);
                    child = taskSortTime == (int)TaskTimeSort.Ascending
                        ? child.OrderBy(t => t.From).ThenBy(n => n.Until)
                        : child.OrderByDescending(p => p.From).ThenByDescending(n => n.Until);
                    foreach (var item in child)
                    {
                        newGroup.Add(item);
                    }
                    groups.Add(newGroup);
                }

                // The list is bound, so it is replaced on the main thread.
                Device.BeginInvokeOnMainThread(() => TasksList = groups);
            }
            catch (Exception ex)
            {
                Logger.Log("Error in UnassignedTaskListViewModel FilterData : ", ex);
            }
            finally
            {
                // The page shows the loader before a re-filter; it is hidden here.
                Common.DisplayLoader(false);
            }
        }

        /// <summary>
        /// Tasks of one work group, with the work group name as header.
        /// </summary>
        public class GroupListTask : ObservableCollection<TaskDetails>
        {
            public string GroupStatus { get; set; }

            public GroupListTask(string title)
            {
                GroupStatus = title;
            }
        }
    }
}
