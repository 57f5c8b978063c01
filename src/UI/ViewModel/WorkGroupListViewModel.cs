using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.UI.View;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.ViewModel
{
    /// <summary>
    /// Work group list of the task filter pages: the groups the signed-in employee is responsible
    /// for, with their shown state.
    /// </summary>
    public class WorkGroupListViewModel : BaseViewModel
    {
        private readonly bool _isFromUnAssigned;
        private ObservableCollection<WorkGroup> _workGroups;

        /// <param name="isFromUnAssigned">True for the unassigned filter, which keeps its own
        /// selection under "WorkGroupsUnAssigned".</param>
        public WorkGroupListViewModel(bool isFromUnAssigned)
        {
            _isFromUnAssigned = isFromUnAssigned;
            UpdateCommand = new Command<IList<WorkGroup>>(UpdateWorkGroups);
            UpdateWorkGroups(null);
        }

        /// <summary>
        /// Shows the given work groups, or the stored ones when the parameter is null.
        /// </summary>
        public ICommand UpdateCommand { get; set; }

        public ObservableCollection<WorkGroup> WorkGroups
        {
            get { return _workGroups; }
            set
            {
                _workGroups = value;
                OnPropertyChanged(nameof(WorkGroups));
            }
        }

        private void UpdateWorkGroups(IList<WorkGroup> workGroups)
        {
            if (workGroups == null)
            {
                var workGroupData = JsonConvert.DeserializeObject<GetWorkGroupResponse>(
                    Convert.ToString(Properties.GetApplicationProperty(_isFromUnAssigned ? "WorkGroupsUnAssigned" : "WorkGroups", true)));
                // Only the groups where the signed-in employee is among the responsibles.
                workGroups = workGroupData.WorkGroups.Where(workGroup => workGroup.Responsibles.Any(
                    responsibility => responsibility.EmployeeId.Equals(App.Employee.EmployeeId))).ToList();
            }

            // A group listed under several matching responsibles is shown once. A new collection
            // makes every cell read its group's shown state again.
            WorkGroups = new ObservableCollection<WorkGroup>(workGroups.GroupBy(workGroup => workGroup.Id).Select(group => group.First()));
        }
    }
}
