/*
 * Fetches the work types from the service once, when the view model is built, and ticks the one
 * whose Id equals the id given to the constructor. The constructor starts the fetch without
 * waiting for it, so WorkTypes and SelectedWorkType are null at first and are set later from a
 * pool thread. UpdateCommand re-ticks the list to match SelectedWorkType. With no network, or a
 * failed call, WorkTypes stays null and UpdateCommand does nothing.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.ViewModel
{
    /// <summary>
    /// View model of SelectWorkTypePage: the work types from the service, with the current one
    /// (worktypeId) ticked.
    /// </summary>
    public class SelectWorkTypeViewModel : BaseViewModel
    {
        private readonly string _worktypeId;
        private ObservableCollection<WorkType> _workTypes;
        private WorkType _selectedWorkType;

        public ICommand UpdateCommand { get; set; }

        public SelectWorkTypeViewModel(string worktypeId)
        {
            _worktypeId = worktypeId;
            UpdateCommand = new Command(UpdateWorkTypeList);
            GetWorkTypes();
        }

        #region Properties

        public ObservableCollection<WorkType> WorkTypes
        {
            get { return _workTypes; }
            set
            {
                _workTypes = value;
                OnPropertyChanged(nameof(WorkTypes));
            }
        }

        public WorkType SelectedWorkType
        {
            get { return _selectedWorkType; }
            set
            {
                _selectedWorkType = value;
                OnPropertyChanged(nameof(SelectedWorkType));
            }
        }

        #endregion

        #region ServiceCall

        /// <summary>
        /// async void, so the constructor returns at once and no exception comes back to it;
        /// GetWorkTypeList catches its own errors.
        /// </summary>
        private async void GetWorkTypes()
        {
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            // The service call blocks, so it runs on a pool thread, and the loader and
            // PropertyChanged are raised from that thread.
            await Task.Run(() => GetWorkTypeList());
        }

        private void GetWorkTypeList()
        {
            Common.DisplayLoader(true);
            try
            {
                var response = ServiceManager.GetInstance().HttpRequest<GetWorkTypeResponse>(SoapMethod.GetWorkTypes, null, HttpMethod.GET);
                foreach (var workType in response.WorkTypes)
                {
                    // Example: with worktypeId "3" and Ids "1", "3", "5", only the second item is
                    // ticked; an id that matches no item ticks none, and SelectedWorkType is then
                    // null.
                    workType.IsSelected = workType.Id == _worktypeId;
                }
                SelectedWorkType = response.WorkTypes.FirstOrDefault(workType => workType.IsSelected);
                WorkTypes = new ObservableCollection<WorkType>(response.WorkTypes);
            }
            catch (Exception ex)
            {
                Logger.Log("Error in work types", ex);
                Common.ShowToast(AppResource.ServiceIsNotAvailable, 2);
            }
            finally
            {
                Common.DisplayLoader(false);
            }
        }

        #endregion

        #region Command Methods

        /// <summary>
        /// Ticks SelectedWorkType only; the list is rebuilt so the cells show the new ticks.
        /// </summary>
        private void UpdateWorkTypeList()
        {
            if (WorkTypes == null) return;
            foreach (var workType in WorkTypes)
            {
                // A null SelectedWorkType clears every tick, and items with equal Ids are all
                // ticked.
                workType.IsSelected = SelectedWorkType != null && workType.Id == SelectedWorkType.Id;
            }
            WorkTypes = new ObservableCollection<WorkType>(WorkTypes);
        }

        #endregion
    }
}
