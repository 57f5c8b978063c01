/*
 * Drives a multi-step add or edit task screen: it holds the task being built in TaskDetails, loads
 * languages and then skills from the service when it is constructed, fetches employees available
 * for the chosen time window, work type and skills, and finally posts the task. The view triggers
 * each step through the ICommand properties, and the bindable properties raise PropertyChanged so
 * the page can refresh. Selection changes are written onto shared item objects and then published
 * by assigning a fresh ObservableCollection. TaskDetails is the shared state: UpdateWorkType and
 * UpdateTaskData copy the selected work type, parsed dates and language into it, GetEmployeeList
 * reads it to build its query, and CreateOrUpdateTask reads it to build the save request. Save
 * results and load failures reach the page through MessagingCenter messages rather than return
 * values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using Language = BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task.Language;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager;
using BELLERA.BRIRITRO.TaskFlow.UI.View;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.ViewModel
{
    /// <summary>
    /// Implements change notification by hand: most setters store the value and raise
    /// PropertyChanged, but the work type and date setters compute their own value instead of
    /// taking it.
    /// </summary>
    public class AddTaskViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public ICommand UpdateSkillsCommand { get; set; }
        public ICommand FetchEmployeeCommand { get; set; }
        public ICommand UpdateEmployeeCommand { get; set; }
        public ICommand UpdateWorkTypeCommand { get; set; }
        public ICommand UpdateTaskDataCommand { get; set; }
        public ICommand UpdateSearchEmpDataCommand { get; set; }
        public ICommand UpdateClearTaskDataDataCommand { get; set; }
        public ICommand CreateTaskCommand { get; set; }
        /// <summary>
        /// Assigned only inside GetLanguageList after the language list has loaded, so it stays
        /// null until then; its setter raises no change notification.
        /// </summary>
        public ICommand LanguageBottomSheet { get; set; }

        private SaveEmpTaskResponse _saveEmpTaskResponse;
        private TaskDetails _taskDetails;
        private string _workTypeTxtColor;
        private string _workTypeIcon;
        private string _toDate;
        private string _fromDate;
        private string _comment;
        private string _skillValues;
        private WorkType _selectedWorkType;
        /// <summary>
        /// Backs NeededSkills, whose skill ids are used by GetSkillsList to preselect skills when
        /// the list loads.
        /// </summary>
        private List<string> _skillList;
        private bool _isImpList;
        private bool _isNoEmpData;
        private bool _isEmployee;
        private bool _hasSkills;
        private bool _hasSkillsList;
        private bool _hasComment;
        private bool _hasLanguage;
        private Language _language;
        private ObservableCollection<Language> _languages;
        private ObservableCollection<SkillSubCategory> _skills;
        private SkillSubCategory _selectedSkill;
        private ObservableCollection<Employees> _employees;
        private ObservableCollection<Employees> _filteredEmployees;
        private Employees _selectedEmployee;
        private IAnalyticsService _analytics;

        /// <summary>
        /// Starts the language and skill loads and wires each command to its handler; the display
        /// fields are seeded from TaskDetails before any command can run.
        /// </summary>
        public AddTaskViewModel()
        {
            // The backing field has no initializer, so this check always passes here and a new
            // TaskDetails is created.
            if (TaskDetails == null)
            {
                TaskDetails = new TaskDetails();
            }

            _analytics = DependencyService.Get<IAnalyticsService>();
            // Written to the backing fields directly, so no PropertyChanged is raised for these
            // initial values.
            _workTypeIcon = TaskDetails?.WorkType == null ? "ic_worktype.png" : "ic_worktype_high.png";
            _workTypeTxtColor = TaskDetails?.WorkType == null ? "#b2b2b2" : "#2e2e30";
            // When Until or From still equals DateTime.MinValue, the display string starts at the
            // current local time, in the same 12-hour format that UpdateTaskData later parses
            // back.
            if (TaskDetails?.Until == DateTime.MinValue)
                _toDate = DateTime.Now.ToString("dd/MM/yyyy hh:mm tt");
            if (TaskDetails?.From == DateTime.MinValue)
                _fromDate = DateTime.Now.ToString("dd/MM/yyyy hh:mm tt");
            // GetLanguages is async void and returns at its first await, so the constructor goes
            // on to create the commands while languages, and then skills, load on a thread-pool
            // thread.
            GetLanguages();

            // Create the command using our action
            UpdateSkillsCommand = new Command(UpdateSkillsList);
            UpdateEmployeeCommand = new Command(UpdateEmployeeList);
            UpdateWorkTypeCommand = new Command(UpdateWorkType);
            UpdateTaskDataCommand = new Command(UpdateTaskData);
            FetchEmployeeCommand = new Command(GetEmployeeList);
            // Receives an employee list that has already been filtered and only republishes it; no
            // filtering happens in this class.
            UpdateSearchEmpDataCommand = new Command<List<Employees>>(GetSearchedEmployeeList);
            // The int parameter picks which step to reset: 1 for details, 2 for skills, 3 for
            // employee. Any other value does nothing.
            UpdateClearTaskDataDataCommand = new Command<int>(ClearData);
            // The command parameter is cast to bool and becomes IgnoreWarnings in the save
            // request.
            CreateTaskCommand = new Command(CreateOrUpdateTask);
        }

        #region Properties

        public TaskDetails TaskDetails
        {
            get { return _taskDetails; }
            set
            {
                _taskDetails = value;
                OnPropertyChanged(nameof(TaskDetails));
            }
        }

        public Language Language
        {
            get { return _language; }
            set
            {
                _language = value;
                OnPropertyChanged(nameof(Language));
            }
        }

        public ObservableCollection<Language> LanguageList
        {
            get { return _languages; }
            set
            {
                _languages = value;
                OnPropertyChanged(nameof(LanguageList));
            }
        }

        public ObservableCollection<SkillSubCategory> Skills
        {
            get { return _skills; }
            set
            {
                _skills = value;
                OnPropertyChanged(nameof(Skills));
            }
        }

        public SkillSubCategory SelectedSkill
        {
            get { return _selectedSkill; }
            set
            {
                _selectedSkill = value;
                OnPropertyChanged(nameof(SelectedSkill));
            }
        }

        public ObservableCollection<Employees> Employees
        {
            get { return _employees; }
            set
            {
                _employees = value;
                OnPropertyChanged(nameof(Employees));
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

        public WorkType SelectedWorkType
        {
            get { return _selectedWorkType; }
            set
            {
                _selectedWorkType = value;
                OnPropertyChanged(nameof(SelectedWorkType));
            }
        }

        public string WorkTypeTextColor
        {
            get
            {
                return _workTypeTxtColor;
            }
            set
            {
                // The incoming value is ignored; the colour is derived from whether TaskDetails
                // has a work type, so any assignment just refreshes it.
                _workTypeTxtColor = TaskDetails?.WorkType == null ? "#b2b2b2" : "#2e2e30";
                OnPropertyChanged(nameof(WorkTypeTextColor));
            }
        }

        public string WorkTypeIcon
        {
            get
            {
                return _workTypeIcon;
            }
            set
            {
                // Like WorkTypeTextColor, the assigned value is ignored and the icon name is
                // recomputed from TaskDetails.WorkType.
                _workTypeIcon = TaskDetails?.WorkType == null ? "ic_worktype.png" : "ic_worktype_high.png";
                OnPropertyChanged(nameof(WorkTypeIcon));
            }
        }

        public string ToDateTime
        {
            get
            {
                return _toDate;
            }
            set
            {
                // The value is kept only when TaskDetails and its StartTime are both non-null;
                // otherwise the current time replaces it. The string must stay in "dd/MM/yyyy
                // hh:mm tt" form because UpdateTaskData parses it with that exact pattern.
                _toDate = TaskDetails?.StartTime == null ? DateTime.Now.ToString("dd/MM/yyyy hh:mm tt") : value;
                OnPropertyChanged(nameof(ToDateTime));
            }
        }

        public string FromDateTime
        {
            get
            {
                return _fromDate;
            }
            set
            {
                // Uses the same StartTime rule and format as ToDateTime.
                _fromDate = TaskDetails?.StartTime == null ? DateTime.Now.ToString("dd/MM/yyyy hh:mm tt") : value;
                OnPropertyChanged(nameof(FromDateTime));
            }
        }

        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                _comment = value;
                OnPropertyChanged(nameof(Comment));
            }
        }

        public List<string> NeededSkills
        {
            get
            {
                return _skillList;
            }
            set
            {
                _skillList = value;
                OnPropertyChanged(nameof(NeededSkills));
            }
        }

        /// <summary>
        /// Holds the bulleted summary of selected skills built by UpdateTaskData; when it is
        /// non-empty, CreateOrUpdateTask sets UpdateSkills in the request.
        /// </summary>
        public string SkillLbl
        {
            get
            {
                return _skillValues;
            }
            set
            {
                _skillValues = value;
                OnPropertyChanged(nameof(SkillLbl));
            }
        }

        public bool HasSkillsList
        {
            get
            {
                return _hasSkillsList;
            }
            set
            {
                _hasSkillsList = value;
                OnPropertyChanged(nameof(HasSkillsList));
            }
        }

        /// <summary>
        /// Always set together with IsNoEmpDate, which holds the opposite value, so exactly one of
        /// the employee list and the empty-state view is shown.
        /// </summary>
        public bool IsShowEmpList
        {
            get
            {
                return _isImpList;
            }
            set
            {
                _isImpList = value;
                OnPropertyChanged(nameof(IsShowEmpList));
            }
        }

        public bool IsNoEmpDate
        {
            get
            {
                return _isNoEmpData;
            }
            set
            {
                _isNoEmpData = value;
                OnPropertyChanged(nameof(IsNoEmpDate));
            }
        }

        public bool IsEmployeeSelected
        {
            get
            {
                return _isEmployee;
            }
            set
            {
                _isEmployee = value;
                OnPropertyChanged(nameof(IsEmployeeSelected));
            }
        }

        public bool HasSkills
        {
            get
            {
                return _hasSkills;
            }
            set
            {
                _hasSkills = value;
                OnPropertyChanged(nameof(HasSkills));
            }
        }

        public bool HasLanguage
        {
            get
            {
                return _hasLanguage;
            }
            set
            {
                _hasLanguage = value;
                OnPropertyChanged(nameof(HasLanguage));
            }
        }

        public bool HasComments
        {
            get
            {
                return _hasComment;
            }
            set
            {
                _hasComment = value;
                OnPropertyChanged(nameof(HasComments));
            }
        }

        /// <summary>
        /// Holds the last non-null save response; unlike the other properties, it raises no change
        /// notification.
        /// </summary>
        public SaveEmpTaskResponse SaveEmpTaskResponse
        {
            get => _saveEmpTaskResponse;
            set => _saveEmpTaskResponse = value;
        }


        /// <summary>
        /// Every setter in this class passes nameof explicitly, so CallerMemberName is used only as
        /// a fallback.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Create / Edit Task

        /// <summary>
        /// Builds the request from TaskDetails, the selected employee, language and skills, and
        /// sends it synchronously. Success or failure is reported through the "SaveTask" message
        /// carrying a bool.
        /// </summary>
        private void CreateOrUpdateTask(object forceSave)
        {
            // The loader is shown before the network check, so the early return and the finally
            // block must both hide it.
            Common.DisplayLoader(true);
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                Common.DisplayLoader(false);
                return;
            }

            try
            {
                // forceSave must be a boxed bool; any other value throws inside this try and is
                // reported as a failed save. NeededSkillIds includes only skills whose IsSelected
                // is true.
                var saveEmpTaskRequest = new SaveEmpTaskRequest
                {
                    EmployeeTask = new EmployeeTask
                    {
                        WorkType = TaskDetails.WorkType,
                        Comment = TaskDetails.Comment,
                        EmployeeId = SelectedEmployee?.EmployeeId,
                        From = TaskDetails.From,
                        Until = TaskDetails.Until,
                        EmployeeName = SelectedEmployee?.Name,
                        Language = Language,
                        Status = 0,
                        Type = 4,
                        NeededSkillIds = Skills.Where(skill => skill.IsSelected).Select(skill => skill.Id).ToList()
                    },
                    IgnoreWarnings = (bool) forceSave,
                    UpdateSkills = !string.IsNullOrEmpty(SkillLbl),
                    SavedByEmployeeId = App.Employee.EmployeeId
                };
                // An empty or null Id leaves the request without one, which separates creating a
                // new task from updating an existing one.
                if (!string.IsNullOrEmpty(TaskDetails.Id))
                {
                    saveEmpTaskRequest.EmployeeTask.Id = TaskDetails.Id;
                }

                var taskResponse = ServiceManager.GetInstance().HttpRequest<SaveEmpTaskResponse>(SoapMethod.SaveEmployeeTask, saveEmpTaskRequest, HttpMethod.POST);

                // A null response sends no "SaveTask" message at all, so the page gets neither
                // success nor failure.
                if (taskResponse != null)
                {
                    SaveEmpTaskResponse = taskResponse;
                    MessagingCenter.Send(this, "SaveTask", true);
                }
            }
            catch (Exception exception)
            {
                // Any exception, including a bad cast or missing Skills, ends here and is reported
                // as a failed save.
                Logger.Log("Error in task create/update", exception);
                MessagingCenter.Send(this, "SaveTask", false);
            }
            finally
            {
                Common.DisplayLoader(false);
            }
        }

        /// <summary>
        /// Clear data fields
        /// <param name="currentPage"></param>
        /// </summary>
        private void ClearData(int currentPage)
        {
            // TaskDetails is changed in place and then reassigned so its setter raises
            // PropertyChanged for the same object.
            var taskDetails = TaskDetails;
            if (currentPage == 1)
            {
                taskDetails.Comment = null;
                taskDetails.WorkType = null;
                SelectedWorkType = null;
                // From and Until are both reset to the current time. The display strings
                // FromDateTime and ToDateTime are not touched here.
                taskDetails.From = DateTime.Now;
                taskDetails.Until = DateTime.Now;
                TaskDetails = taskDetails;
                WorkTypeIcon = TaskDetails?.WorkType == null ? "ic_worktype.png" : "ic_worktype_high.png";
                WorkTypeTextColor = TaskDetails?.WorkType == null ? "#b2b2b2" : "#2e2e30";
                // The placeholder language with Id "0000" stands for "nothing chosen";
                // ApplyLanguage ignores it and HasLanguage treats it as false.
                Language = new Language
                {
                    Id = "0000",
                    Name = AppResource.SelectLanguage,
                    Code = "N/A"
                };
                TaskDetails.Language = Language;
                // Always false at this point, because Language was just set to the placeholder.
                HasLanguage = !Language.Id.Equals("0000");
            }
            else if (currentPage == 2)
            {
                // Clears every selection and then publishes a new collection holding the same
                // items, so the Skills setter notifies the view.
                ObservableCollection<SkillSubCategory> skillsList = new ObservableCollection<SkillSubCategory>();
                foreach (var skill in Skills)
                {
                    skill.IsSelected = false;
                    skillsList.Add(skill);
                }
                Skills = skillsList;
            }
            else if (currentPage == 3)
            {
                SelectedEmployee = null;
                // Selections are cleared in both lists. Employees hidden by a search are still in
                // Employees and would otherwise keep a stale IsSelected.
                ObservableCollection<Employees> empList = new ObservableCollection<Employees>();
                foreach (var emp in FilteredEmployees)
                {
                    emp.IsSelected = false;
                    empList.Add(emp);
                }
                foreach (var emp in Employees)
                {
                    emp.IsSelected = false;
                }
                FilteredEmployees = empList;
            }
        }

        /// <summary>
        /// Update the search employee list
        /// </summary>
        private void GetSearchedEmployeeList(List<Employees> empList)
        {
            // A null list is ignored and the previous FilteredEmployees stays in place. An empty
            // list shows the no-employee state.
            if (empList == null) return;
            FilteredEmployees = new ObservableCollection<Employees>(empList);

            // The collection has just been assigned, so this check never returns here and the
            // flags are always updated.
            if (FilteredEmployees == null) return;
            {
                IsShowEmpList = FilteredEmployees.Any();
                IsNoEmpDate = !IsShowEmpList;
            }
        }

        #endregion

        #region Update Task
        /// <summary>
        /// Copies the picked work type into TaskDetails and then refreshes the icon and colour,
        /// whose setters recompute from TaskDetails.WorkType.
        /// </summary>
        private void UpdateWorkType(object obj)
        {
            var taskDetails = TaskDetails;
            taskDetails.WorkType = SelectedWorkType;
            TaskDetails = taskDetails;
            WorkTypeIcon = TaskDetails?.WorkType == null ? "ic_worktype.png" : "ic_worktype_high.png";
            WorkTypeTextColor = TaskDetails?.WorkType == null ? "#b2b2b2" : "#2e2e30";
        }
        /// <summary>
        /// Prepares the summary step: it copies the work type and parsed dates into TaskDetails,
        /// fills in a language, builds the skill summary and sets the Has* flags that the view
        /// uses.
        /// </summary>
        private void UpdateTaskData(object obj)
        {
            var taskDetails = TaskDetails;
            taskDetails.WorkType = SelectedWorkType;
            // ParseExact with a null provider uses the current culture for the AM/PM designator. A
            // string that does not match the pattern throws FormatException, and nothing here
            // catches it. With "tt", an hour of "02" followed by PM becomes 14.
            taskDetails.From = DateTime.ParseExact(FromDateTime, "dd/MM/yyyy hh:mm tt", null);
            taskDetails.Until = DateTime.ParseExact(ToDateTime, "dd/MM/yyyy hh:mm tt", null);
            TaskDetails = taskDetails;

            // Keeps a language that was already chosen. Otherwise the placeholder is stored in
            // both Language and TaskDetails.Language, so the sheet and the summary never see null.
            if(TaskDetails.Language != null)
            {
                Language = TaskDetails.Language;
            }
            else
            {
                Language = new Language
                {
                    Id = "0000",
                    Name = AppResource.SelectLanguage,
                    Code = "N/A"
                };
                TaskDetails.Language = Language;
            }
            HasLanguage = !Language.Id.Equals("0000");

            // Lists the selected skill descriptions as bullet lines; for selected "A" and "B" the
            // result is "- A\n- B". With none selected, it stays empty.
            SkillLbl = string.Empty;
            if (Skills != null)
            {
                foreach (var skills in Skills.Where(skills => skills.IsSelected))
                {
                    if (string.IsNullOrEmpty(SkillLbl))
                    {
                        SkillLbl = "- " + skills.Description;
                    }
                    else
                    {
                        SkillLbl = SkillLbl + "\n" + "- " + skills.Description;
                    }
                }
            }
            // The flags are derived after SkillLbl is built, so HasSkills matches the summary just
            // produced.
            IsEmployeeSelected = SelectedEmployee != null;
            HasSkills = !string.IsNullOrEmpty(SkillLbl);
            HasComments = !string.IsNullOrEmpty(TaskDetails.Comment);

            WorkTypeIcon = TaskDetails?.WorkType == null ? "ic_worktype.png" : "ic_worktype_high.png";
            WorkTypeTextColor = TaskDetails?.WorkType == null ? "#b2b2b2" : "#2e2e30";
        }
        #endregion

        #region ServiceCall

        /// <summary>
        /// Get Language
        /// </summary>
        private async void GetLanguages()
        {
            // Shows a toast and skips both the language and skill loads when there is no network.
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            // The service calls are synchronous, so they run on a thread-pool thread to keep the
            // constructor from waiting for them.
            await Task.Run(() => GetLanguageList());
        }

        /// <summary>
        /// Get Language List
        /// </summary>
        /// <returns></returns>
        private void GetLanguageList()
        {
            // The network is checked again because this method runs later on a background thread.
            // If that check fails, it returns before the try, so GetSkillsList is not called.
            Common.DisplayLoader(true);
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                Common.DisplayLoader(false);
                return;
            }
            Common.DisplayLoader(true);
            try
            {
                var taskResponse = ServiceManager.GetInstance().HttpRequest<GetLanguageResponse>(SoapMethod.GetLanguage, null, HttpMethod.GET);
                // Writes the backing field directly, so no PropertyChanged is raised for
                // LanguageList. A null Languages in the response throws and goes to the catch.
                _languages = new ObservableCollection<Language>(taskResponse.Languages.ToList());
                // The placeholder is set only when the task has no language yet, so an edited task
                // keeps the language it already has.
                if (TaskDetails?.Language == null)
                {
                    Language = new Language
                    {
                        Id = "0000",
                        Name = AppResource.SelectLanguage,
                        Code = "N/A"
                    };
                    TaskDetails.Language = Language;
                }
                // The sheet command is built only after the list exists, because it iterates over
                // LanguageList each time it runs.
                LanguageBottomSheet = CreateLanguageBottomSheetCommand();
            }
            catch (Exception ex)
            {
                Logger.Log("Error in GetLanguage", ex);
                MessagingCenter.Send(this, "Error", string.Empty);
            }
            finally
            {
                Common.DisplayLoader(false);
                // Skills are loaded from the finally block, so they are fetched after languages
                // whether the language call succeeded or threw.
                GetSkillsList();
            }
        }

        /// <summary>
        /// Get Skill List
        /// </summary>
        private void GetSkillsList()
        {
            Common.DisplayLoader(true);
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                Common.DisplayLoader(false);
                return;
            }
            Common.DisplayLoader(true);
            try
            {
                // The list is built locally and published with a single assignment, so the view
                // receives one notification for the full result.
                ObservableCollection<SkillSubCategory> skillList = new ObservableCollection<SkillSubCategory>();
                var taskResponse = ServiceManager.GetInstance().HttpRequest<GetEmployeeSkills>(SoapMethod.GetEmployeeSkills, null, HttpMethod.GET);
                // The response nests groups, then categories, then sub-categories; only the
                // sub-categories become selectable skills.
                foreach (var skillsData in taskResponse.Result)
                {
                    foreach (var skill in skillsData.Categories)
                    {
                        foreach (var sub in skill.SubCategories)
                        {
                            // Skips a sub-category whose Id is already in the list, so a skill
                            // that appears under several categories shows once, tagged with the
                            // first category seen.
                            if (skillList.All(skillItem => !skillItem.Id.Equals(sub.Id)))
                            {
                                sub.SkillCatCode = skill.Code;
                                sub.SkillCatDescription = skill.Description;
                                sub.SkillCode = skillsData.Code;
                                sub.SkillDescription = skillsData.Description;
                                // Preselects skills whose Id is in NeededSkills; a null
                                // NeededSkills leaves every skill unselected.
                                sub.IsSelected = NeededSkills?.Contains(sub.Id) ?? false;
                                skillList.Add(sub);
                            }
                        }
                    }
                }
                Skills = skillList;
                // False when the service returned no sub-categories; the view can use it to show
                // an empty state.
                HasSkillsList = Skills.Count > 0;
            }
            catch (Exception ex)
            {
                Logger.Log("Error in Skills", ex);
                MessagingCenter.Send(this, "Error", string.Empty);
            }
            finally
            {
                Common.DisplayLoader(false);
            }
        }

        /// <summary>
        /// Get Employee List
        /// </summary>
        private void GetEmployeeList()
        {
            // Queries employees for the current time window, work type and selected skills. It
            // replaces both employee lists and keeps the earlier choice selected when that
            // employee is returned again.
            Common.DisplayLoader(true);
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                Common.DisplayLoader(false);
                return;
            }
            Common.DisplayLoader(true);
            try
            {
                // Dates are sent in a 24-hour "yyyy-MM-ddTHH:mm:ss" form, unlike the 12-hour
                // display strings. Skill ids go as one comma-joined string, or null when no skill
                // is selected.
                var taskData = new GetEmployeeRequest
                {
                    AvailableFrom = $"{TaskDetails.From:yyyy-MM-ddTHH:mm:ss}",
                    AvailableUntil = $"{TaskDetails.Until:yyyy-MM-ddTHH:mm:ss}",
                    WorkTypeId = TaskDetails.WorkType?.Id,
                    SkillSubCategoryIds = Skills != null ? GetSelctedSkills() : null
                };

                var taskResponse = ServiceManager.GetInstance().HttpRequest<GetEmployeeResponse>(SoapMethod.GetEmployees, taskData, HttpMethod.GET);

                // Carries IsSelected from the previously chosen employee onto the matching new
                // result, matched by EmployeeId, before the lists are rebuilt.
                if(SelectedEmployee != null)
                {
                    var employee = taskResponse.Result.FirstOrDefault(emp => emp.EmployeeId.Equals(SelectedEmployee.EmployeeId));
                    if (employee != null) employee.IsSelected = SelectedEmployee.IsSelected;
                }

                // Two separate collections are built over the same employee objects, so setting
                // IsSelected on an item affects it in both lists.
                Employees = new ObservableCollection<Employees>(taskResponse.Result.ToList());
                FilteredEmployees = new ObservableCollection<Employees>(taskResponse.Result.ToList());
                IsShowEmpList = FilteredEmployees.Any();
                IsNoEmpDate = !IsShowEmpList;
            }
            catch (Exception ex)
            {
                Logger.Log("Error in employees", ex);
                MessagingCenter.Send(this, "Error", string.Empty);
            }
            finally
            {
                Common.DisplayLoader(false);
            }
        }

        #endregion

        #region Command Methods
        /// <summary>
        /// The sheet is rebuilt each time the command runs, so its radio images reflect
        /// TaskDetails.Language at that moment.
        /// </summary>
        private ICommand CreateLanguageBottomSheetCommand()
        {
            return new Command(() =>
            {
                var actionSheet = new ActionSheetConfig().SetTitle(AppResource.SelectLanguage).SetUseBottomSheet(true);

                string radioButtonImg;
                foreach (var item in LanguageList)
                {
                    // Matches by Code, so the placeholder with Code "N/A" marks no real language
                    // as chosen.
                    radioButtonImg = TaskDetails.Language.Code == item.Code ? "radio_button_on.png" : "radio_button_off.png";
                    // foreach gives each iteration its own item variable, so each sheet entry
                    // applies its own language.
                    actionSheet.Add(item.Name, () => ApplyLanguage(item), radioButtonImg);
                }
                // The close button has no action, so closing leaves the language unchanged.
                actionSheet.SetDestructive(AppResource.Close, null, null);
                UserDialogs.Instance.ActionSheet(actionSheet);
            });
        }

        private void ApplyLanguage(Language item)
        {
            // Picking the placeholder Id "0000" changes nothing and logs nothing.
            if (!item.Id.Equals("0000"))
            {
                Language = item;
                TaskDetails.Language = item;
                // The trace log entry is written only while event tracing is on; the analytics
                // event is always sent for a real language.
                if (App.EventLogManager.IsStartTracingEvents)
                {
                    App.EventLogManager.AddLog(TracingEvent.TaskLanguage, "TaskLanguage | " + item);
                }
                _analytics.Track(EnumAnalytics.AddTaskPage, "Task Language", item.Name);
            }
        }

        /// <summary>
        /// Update Skills
        /// </summary>
        private void UpdateSkillsList()
        {
            // Copies SelectedSkill.IsSelected onto the list entry with the same Id, then
            // republishes the list. SelectedSkill must be set before this command runs.
            var updateSkillList = new ObservableCollection<SkillSubCategory>();
            foreach (var skill in Skills)
            {
                if (skill.Id.Equals(SelectedSkill.Id))
                {
                    skill.IsSelected = SelectedSkill.IsSelected;
                }
                updateSkillList.Add(skill);
            }
            Skills = updateSkillList;
        }

        /// <summary>
        /// Update Employee
        /// </summary>
        private void UpdateEmployeeList()
        {
            // Makes selection exclusive: at most the employee matching SelectedEmployee stays
            // selected, and only if SelectedEmployee.IsSelected is true.
            var updateEmpList = new ObservableCollection<Employees>();
            foreach (var emp in FilteredEmployees)
            {
                if (SelectedEmployee != null)
                {
                    // Each other visible employee is cleared, so ticking one employee unticks the
                    // previous one.
                    emp.IsSelected = emp.EmployeeId.Equals(SelectedEmployee.EmployeeId) && SelectedEmployee.IsSelected;
                }
                else
                {
                    emp.IsSelected = false;
                }
                updateEmpList.Add(emp);
            }

            // Employees hidden by the current search are cleared as well, so a selection outside
            // the filter cannot survive.
            foreach (var emp in Employees.Where(emp => !FilteredEmployees.Contains(emp)))
            {
                emp.IsSelected = false;
            }
            FilteredEmployees = updateEmpList;

            // Only hides the loader; this method never shows it.
            Common.DisplayLoader(false);
        }
        #endregion

        #region Helper method
        /// <summary>
        /// Get selected skill ID's
        /// </summary>
        /// <returns></returns>
        private string GetSelctedSkills()
        {
            // Seeded with null; concatenating null with a string yields the string, so ids 3 and 7
            // give ",3,7". With nothing selected, the seed null is returned.
            var skillIdValue = Skills.Where(skills => skills.IsSelected).Aggregate((string)null, (current, skills) => current + "," + skills.Id);
            // Drops the leading comma, so ",3,7" becomes "3,7"; a null result stays null through
            // the null-conditional call.
            return skillIdValue?.Remove(0, 1);
        }
        #endregion
    }
}
