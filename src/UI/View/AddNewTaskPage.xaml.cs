/*
 * Runs a four-step wizard for creating a task, or for editing one passed in through SetTaskData,
 * on a single page that shows one step layout at a time. _currentPage records the visible step:
 * the Next and Back taps move it, and each LoadXStep method swaps the layout and indicators and
 * asks the shared AddTaskViewModel to refresh. The step pages, the work type picker and the
 * employee cells report user actions back through MessagingCenter messages. Those subscriptions
 * are registered in OnAppearing and mostly removed in OnDisappearing. Saving runs through
 * CreateTaskCommand, and its outcome comes back as a "SaveTask" message that SaveOrUpdateTask
 * turns into dialogs and navigation.
 */
using BELLERA.BRIRITRO.TaskFlow.UI.View.CreateTask;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;
using System;
using System.Linq;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class AddNewTaskPage : ContentPage
    {
        /// <summary>
        /// Current step number, from 1 to 4. Next raises it and Back lowers it. It is also passed
        /// to the clear command so the view model knows which step's data to reset.
        /// </summary>
        int _currentPage = 1;
        private TapGestureRecognizer _tgrCloseClick;
        private TapGestureRecognizer _tgrClearClick;
        private TapGestureRecognizer _tgrBackClick;
        private TapGestureRecognizer _tgrNextClick;
        private TapGestureRecognizer _tgrCreateClick;
        /// <summary>
        /// Single view model shared by every step layout through BindingContext, so data entered in
        /// one step is still there in later steps.
        /// </summary>
        private AddTaskViewModel _oModel;
        private IAnalyticsService _analytics;
        /// <summary>
        /// Set to true when the work type picker is opened. While it is true, OnDisappearing keeps
        /// the "WorkTypeSelected" subscription, so the picker's answer still reaches this page
        /// after the picker was pushed over it.
        /// </summary>
        public bool IsWorkTypeSelected { get; set; } = false;

        public AddNewTaskPage()
        {
            // Must run before the constructor touches named elements such as imgClose or LblNext,
            // which only exist once the XAML is loaded.
            InitializeComponent();
            _analytics = DependencyService.Get<IAnalyticsService>();
            _oModel = new AddTaskViewModel();
            BindingContext = _oModel;

            _tgrCloseClick = new TapGestureRecognizer();
            _tgrCloseClick.Tapped += TgrOnCloseClick;
            imgClose.GestureRecognizers.Add(_tgrCloseClick);

            _tgrClearClick = new TapGestureRecognizer();
            _tgrClearClick.Tapped += TgrOnClearClick;
            LblClear.GestureRecognizers.Add(_tgrClearClick);

            _tgrBackClick = new TapGestureRecognizer();
            _tgrBackClick.Tapped += TgrOnBackClick;
            LblBack.GestureRecognizers.Add(_tgrBackClick);

            _tgrNextClick = new TapGestureRecognizer();
            _tgrNextClick.Tapped += TgrOnNextClick;
            LblNext.GestureRecognizers.Add(_tgrNextClick);

            _tgrCreateClick = new TapGestureRecognizer();
            _tgrCreateClick.Tapped += TgrOnCreateClick;
            LblCreate.GestureRecognizers.Add(_tgrCreateClick);
            // Sets the step one layout without running UpdateTaskDataCommand, unlike the other
            // steps.
            LoadFirstStep();
        }

        public WorkType SelectedWorkType { get; set; }

        /// <summary>
        /// Switches the page into edit mode. Changing LblSave's text to Update is the flag that
        /// TgrOnCreateClick checks to choose the update confirmation over the create one.
        /// </summary>
        public void SetTaskData(TaskDetails taskDetails)
        {
            LblSave.Text = AppResource.Update;
            _oModel.TaskDetails = taskDetails;
            _oModel.SelectedWorkType = taskDetails.WorkType;
            // A null Language leaves the view model's existing language in place instead of
            // clearing it.
            if (taskDetails.Language != null)
            {
                _oModel.Language = taskDetails.Language;
            }
            // Rebuilds the assigned employee from only its id and name, marked as selected, so
            // step three can show it as already chosen.
            _oModel.SelectedEmployee = new Employees
            {
                EmployeeId = taskDetails.EmployeeId,
                Name = taskDetails.EmployeeName,
                IsSelected = true
            };
            _oModel.NeededSkills = taskDetails.NeededSkillIds;
            // Uses a 12-hour clock with the current culture's AM/PM marker, so an afternoon time
            // of 14:05 becomes "02:05 PM" after the day/month/year part.
            _oModel.FromDateTime = taskDetails.From.ToString("dd/MM/yyyy hh:mm tt");
            _oModel.ToDateTime = taskDetails.Until.ToString("dd/MM/yyyy hh:mm tt");
            _oModel.UpdateTaskDataCommand.Execute(null);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Cleared on every appearance, so only a save finished during this visit can set them.
            // SaveOrUpdateTask sets them when the user asks to open the new task.
            App.IsTaskCreated = false;
            App.EntityId = null;
            // Each subscription is keyed by sender type and message name, so a message with the
            // same name from another sender type never reaches these handlers. They are registered
            // again on each appearance.
            MessagingCenter.Subscribe<AddTaskStepOnePage, bool>(this, "LanguageClicked", LanguageClick);
            MessagingCenter.Subscribe<AddTaskStepOnePage, bool>(this, "WorkTypeClicked", WorkTypeSelectionClick);
            MessagingCenter.Subscribe<AddTaskStepOnePage, string>(this, "ToTimeClicked", OnToTimeSelection);
            MessagingCenter.Subscribe<AddTaskStepOnePage, string>(this, "FromTimeClicked", OnFromTimeSelection);
            MessagingCenter.Subscribe<AddTaskStepTwoPage, string>(this, "SkillClicked", SkillsSelectionClick);
            MessagingCenter.Subscribe<AddTaskStepThreePage, Employees>(this, "EmployeeClicked", EmpSelectionClick);
            MessagingCenter.Subscribe<AddTaskStepThreePage, string>(this, "OnSearch", EmpSearch);
            MessagingCenter.Subscribe<AddTaskViewModel, bool>(this, "SaveTask", SaveOrUpdateTask);
            MessagingCenter.Subscribe<SelectWorkTypePage, WorkType>(this, "WorkTypeSelected", OnWorkTypeSelect);
            MessagingCenter.Subscribe<EmployeeViewCell, bool>(this, "EmployeeDetails", OpenEmployeeDetails);
            if (!IsWorkTypeSelected)
            {
                IsWorkTypeSelected = false;
            }
            _analytics.Track(EnumAnalytics.AddNewTaskPage);
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<AddTaskStepOnePage, bool>(this, "LanguageClicked");
            MessagingCenter.Unsubscribe<AddTaskStepOnePage, bool>(this, "WorkTypeClicked");
            MessagingCenter.Unsubscribe<AddTaskStepOnePage, string>(this, "FromTimeClicked");
            MessagingCenter.Unsubscribe<AddTaskStepOnePage, string>(this, "ToTimeClicked");
            MessagingCenter.Unsubscribe<AddTaskStepTwoPage, string>(this, "SkillClicked");
            MessagingCenter.Unsubscribe<AddTaskViewModel, bool>(this, "SaveTask");
            MessagingCenter.Unsubscribe<EmployeeViewCell, bool>(this, "EmployeeDetails");
            MessagingCenter.Unsubscribe<AddTaskStepThreePage, Employees>(this, "EmployeeClicked");
            // Keeps the picker's subscription while the picker is open, because pushing it over
            // this page fires this method.
            if (!IsWorkTypeSelected)
            {
                MessagingCenter.Unsubscribe<SelectWorkTypePage, WorkType>(this, "WorkTypeSelected");
            }
            _analytics.Track(EnumAnalytics.AddNewTaskPage);
        }

        /// <summary>
        /// Returning true consumes the hardware back press at once. The confirmation dialog and any
        /// navigation happen later on the main thread.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool result = await DisplayAlert(AppResource.Confirmation, AppResource.CancelCreateTask, AppResource.Yes, AppResource.No);
                if (result)
                {
                    // Shown modally, the page closes as the close button closes it; if it is not
                    // shown modally, the app swaps to the home page instead.
                    if (Navigation.ModalStack.Count > 0)
                        await Navigation.PopModalAsync();
                    else
                        ((App)Application.Current).ChangePage(Common.GetDefaultHomePage());
                    DependencyService.Get<IForceKeyboardDismissalService>().DismissKeyboard();
                }
            });
            return true;
        }

        /// <summary>
        /// Needs the same confirmation as the back button, but always closes the page by popping it
        /// from the modal stack.
        /// </summary>
        private async void TgrOnCloseClick(object sender, EventArgs e)
        {
            bool result = await DisplayAlert(AppResource.Confirmation, AppResource.CancelCreateTask, AppResource.Yes, AppResource.No);
            if (result)
            {
                await Navigation.PopModalAsync();
                DependencyService.Get<IForceKeyboardDismissalService>().DismissKeyboard();
            }
        }

        private void TgrOnNextClick(object sender, EventArgs e)
        {
            switch (_currentPage)
            {
                case 1:
                    // Work type is the only field Next checks on step one. Without it the step
                    // does not advance.
                    if (_oModel.TaskDetails.WorkType == null)
                    {
                        Common.ShowToast(AppResource.WorktypeMandatory);
                        return;
                    }
                    // HasLanguage becomes false only when the chosen language id equals "0000".
                    _oModel.HasLanguage = !_oModel.Language.Id.Equals("0000");
                    LoadSecondStep();
                    _currentPage++;
                    break;
                case 2:
                    LoadThirdStep();
                    _currentPage++;
                    break;
                case 3:
                    // The step-three check waits for a dialog, so _currentPage only moves once the
                    // user confirms. Declining the missing-employee warning leaves the wizard on
                    // step three.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (_oModel.SelectedEmployee == null)
                        {
                            bool result = await DisplayAlert(AppResource.Alert, AppResource.WithoutEmpError, AppResource.Yes, AppResource.No);
                            if (!result) return;
                            LoadFourthStep();
                            _currentPage++;
                        }
                        else
                        {
                            LoadFourthStep();
                            _currentPage++;
                        }
                    });
                    break;
            }
            // Runs right after the switch, so on step three the keyboard is dismissed before the
            // dialog is answered.
            DependencyService.Get<IForceKeyboardDismissalService>().DismissKeyboard();
        }

        /// <summary>
        /// Step 1 has no case, so Back does nothing there. The Back label is also hidden on that
        /// step.
        /// </summary>
        private void TgrOnBackClick(object sender, EventArgs e)
        {
            switch (_currentPage)
            {
                case 4:
                    LoadThirdStep();
                    _currentPage--;
                    break;
                case 3:
                    LoadSecondStep();
                    _currentPage--;
                    break;
                case 2:
                    LoadFirstStep();
                    _currentPage--;
                    break;
            }
            DependencyService.Get<IForceKeyboardDismissalService>().DismissKeyboard();
        }

        private void TgrOnClearClick(object sender, EventArgs e)
        {
            // The view model receives the current step number, so Clear resets only the fields of
            // the visible step.
            _oModel.UpdateClearTaskDataDataCommand.Execute(_currentPage);
        }

        private async void TgrOnCreateClick(object sender, EventArgs e)
        {
            // The label text decides the mode, so SetTaskData must run before this for an edit to
            // be confirmed as an update.
            if (LblSave.Text.Equals(AppResource.Update))
            {
                bool taskConfirmation = await DisplayAlert(AppResource.Confirmation, AppResource.UpdateTask, AppResource.Yes, AppResource.No);
                if (taskConfirmation)
                {
                    // Passes false for the first attempt. SaveOrUpdateTask passes true when the
                    // user chooses to continue after a validation message.
                    _oModel.CreateTaskCommand.Execute(false);
                    _analytics.Track(EnumAnalytics.AddTaskPage, "Updated");
                }
            }
            else
            {
                bool taskConfirmation = await DisplayAlert(AppResource.Confirmation, AppResource.CreateTaskConfirmation, AppResource.Yes, AppResource.No);
                if (taskConfirmation)
                {
                    _oModel.CreateTaskCommand.Execute(false);
                    _analytics.Track(EnumAnalytics.AddTaskPage, "Created");
                }
            }
        }

        /// <summary>
        /// Each LoadXStep shows exactly one of the four layouts and highlights the matching
        /// indicator. Back is hidden on step one, Create appears only on step four, and Clear is
        /// hidden on step four.
        /// </summary>
        private void LoadFirstStep()
        {
            LayStepOne.IsVisible = true;
            LayStepTwo.IsVisible = false;
            LayStepThree.IsVisible = false;
            LayStepFour.IsVisible = false;
            ImgIndi1.Source = "ic_indicator_highlighted.png";
            ImgIndi2.Source = "ic_indicator.png";
            ImgIndi3.Source = "ic_indicator.png";
            ImgIndi4.Source = "ic_indicator.png";
            LblBack.IsVisible = false;
            LblNext.IsVisible = true;
            LblCreate.IsVisible = false;
            LblClear.IsVisible = true;
            LblTitle.Text = AppResource.DefineTask;
        }

        private void LoadSecondStep()
        {
            _oModel.UpdateTaskDataCommand.Execute(null);
            LayStepOne.IsVisible = false;
            LayStepTwo.IsVisible = true;
            LayStepThree.IsVisible = false;
            LayStepFour.IsVisible = false;
            ImgIndi1.Source = "ic_indicator.png";
            ImgIndi2.Source = "ic_indicator_highlighted.png";
            ImgIndi3.Source = "ic_indicator.png";
            ImgIndi4.Source = "ic_indicator.png";
            LblBack.IsVisible = true;
            LblNext.IsVisible = true;
            LblCreate.IsVisible = false;
            LblClear.IsVisible = true;
            LblTitle.Text = AppResource.SelectSkill;
        }

        private void LoadThirdStep()
        {
            // Loads the employee list before refreshing, so step three and the EmpSearch filter
            // work on current data.
            _oModel.FetchEmployeeCommand.Execute(null);
            _oModel.UpdateTaskDataCommand.Execute(null);
            LayStepOne.IsVisible = false;
            LayStepTwo.IsVisible = false;
            LayStepThree.IsVisible = true;
            LayStepFour.IsVisible = false;
            ImgIndi1.Source = "ic_indicator.png";
            ImgIndi2.Source = "ic_indicator.png";
            ImgIndi3.Source = "ic_indicator_highlighted.png";
            ImgIndi4.Source = "ic_indicator.png";
            LblBack.IsVisible = true;
            LblNext.IsVisible = true;
            LblCreate.IsVisible = false;
            LblClear.IsVisible = true;
            LblTitle.Text = AppResource.SelectEmployee;
        }

        private void LoadFourthStep()
        {
            _oModel.UpdateTaskDataCommand.Execute(null);
            LayStepOne.IsVisible = false;
            LayStepTwo.IsVisible = false;
            LayStepThree.IsVisible = false;
            LayStepFour.IsVisible = true;
            ImgIndi1.Source = "ic_indicator.png";
            ImgIndi2.Source = "ic_indicator.png";
            ImgIndi3.Source = "ic_indicator.png";
            ImgIndi4.Source = "ic_indicator_highlighted.png";
            LblBack.IsVisible = true;
            LblNext.IsVisible = false;
            LblCreate.IsVisible = true;
            LblClear.IsVisible = false;
            LblTitle.Text = AppResource.TaskSummary;
        }

        private void OpenEmployeeDetails(EmployeeViewCell arg1, bool arg2)
        {
            // Opens the details of the employee held by the tapped cell. The push is not awaited.
            Navigation.PushModalAsync(new EmployeeDetailsPage(arg1.SelectedEmployee));
        }

        private void OnWorkTypeSelect(SelectWorkTypePage arg1, WorkType worktype)
        {
            // Copies the picker's choice into the view model, then runs the command that applies
            // it to the task.
            _oModel.SelectedWorkType = worktype;
            _oModel.UpdateWorkTypeCommand.Execute(null);
        }

        /// <summary>
        /// Handles the save result sent by the view model. A valid result asks whether to open the
        /// task: choosing to open it stores the new task id in App.EntityId before closing. An
        /// invalid result shows the validation message and, on Yes, saves again with the continue
        /// flag. A failed save or a missing validation result shows a generic error.
        /// </summary>
        private void SaveOrUpdateTask(AddTaskViewModel arg1, bool isSuccess)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (isSuccess && _oModel.SaveEmpTaskResponse?.Result.ValidationResult != null)
                {
                    if (_oModel.SaveEmpTaskResponse.Result.ValidationResult.IsValid)
                    {
                        bool result = await DisplayAlert(AppResource.Confirmation, AppResource.TaskCreated, AppResource.OpenTaskDetails, AppResource.Done);
                        if (!result)
                        {
                            await Navigation.PopModalAsync();
                        }
                        else
                        {
                            App.IsTaskCreated = true;
                            App.EntityId = _oModel.SaveEmpTaskResponse.Result.EmployeeTask.Id;
                            await Navigation.PopModalAsync();
                        }
                    }
                    else
                    {
                        bool result = await DisplayAlert(AppResource.Error, _oModel.SaveEmpTaskResponse.Result.ValidationResult.Message + "\n\n" + AppResource.ContinueAnyway, AppResource.Yes, AppResource.No);
                        if (result)
                        {
                            _oModel.CreateTaskCommand.Execute(true);
                        }
                    }
                }
                else
                {
                    await DisplayAlert(AppResource.Error, AppResource.TaskSaveError, null, AppResource.Ok);
                }
            });
            // Logged as soon as the message arrives, before any dialog is answered and whatever
            // the outcome.
            _analytics.Track(EnumAnalytics.AddNewTaskPage, "Save/Update Task", "Saved/Completed");
        }

        /// <summary>
        /// Filters without a second fetch, matching the trimmed keyword case-insensitively against
        /// full name, function name or department name. For example, " ann " matches "Joanne". An
        /// empty keyword matches every employee because every string contains "". Employees without
        /// a function or department are checked on the remaining fields.
        /// </summary>
        private void EmpSearch(AddTaskStepThreePage arg1, string keyword)
        {
            if (_oModel.Employees == null) return;
            var searchResult = _oModel.Employees.Where(p =>
                p.FullName.ToLower().Contains(keyword.ToLower().Trim())
                || (p.Function != null && p.Function.Name.ToLower().Contains(keyword.ToLower().Trim()))
                || (p.Department != null && p.Department.Name.ToLower().Contains(keyword.ToLower().Trim())));
            _oModel.UpdateSearchEmpDataCommand.Execute(searchResult.ToList());
        }

        private void EmpSelectionClick(AddTaskStepThreePage arg1, Employees employee)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Common.DisplayLoader(true);
                if (employee == null) return;
                // Finds the tapped employee by id in the view model's own list, which requires the
                // tapped instance not to be marked selected already. The matching list entry is
                // flagged as selected and the view refreshed.
                _oModel.SelectedEmployee = _oModel.Employees.First(emp => emp.EmployeeId.Equals(employee.EmployeeId) && !employee.IsSelected);
                if (_oModel.SelectedEmployee != null)
                {
                    _oModel.SelectedEmployee.IsSelected = true;
                }
                _oModel.UpdateEmployeeCommand.Execute(null);
                Common.DisplayLoader(false);
            });
        }

        private void LanguageClick(AddTaskStepOnePage obj, bool status)
        {
            _oModel.LanguageBottomSheet.Execute(null);
        }

        private void WorkTypeSelectionClick(AddTaskStepOnePage obj, bool status)
        {
            IsWorkTypeSelected = true;
            // Gives the picker the current work type id, or null when none is set.
            SelectWorkTypePage selectWorkType = _oModel?.TaskDetails?.WorkType != null
                ? new SelectWorkTypePage(_oModel.TaskDetails?.WorkType.Id)
                : new SelectWorkTypePage(null);
            _ = Navigation.PushModalAsync(selectWorkType);
        }

        private void SkillsSelectionClick(AddTaskStepTwoPage obj, string message)
        {
            // The message has the form "id|flag": "7|1" marks skill 7 as selected and any other
            // flag such as "7|0" clears it. The sender must include the separator for the second
            // part to exist.
            string skillId = message.Split('|')[0];
            string isSelected = message.Split('|')[1];
            if (string.IsNullOrEmpty(skillId)) return;
            // An id not found in Skills leaves SelectedSkill null, and the list is refreshed
            // unchanged.
            _oModel.SelectedSkill = _oModel.Skills.FirstOrDefault(skills => skills.Id.Equals(skillId));
            if (_oModel.SelectedSkill != null)
            {
                _oModel.SelectedSkill.IsSelected = isSelected.Equals("1");
            }
            _oModel.UpdateSkillsCommand.Execute(null);
        }

        private void OnToTimeSelection(AddTaskStepOnePage obj, string message)
        {
            // Stores the text exactly as the step page sent it. SetTaskData writes the same field
            // in "dd/MM/yyyy hh:mm tt" form.
            _oModel.ToDateTime = message;
        }

        private void OnFromTimeSelection(AddTaskStepOnePage obj, string message)
        {
            _oModel.FromDateTime = message;
        }
    }
}
