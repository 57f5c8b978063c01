/*
 * Lets the user pick a work type from a list and hands the choice back to the screen that opened
 * it. Tapping a row stores the item in _selectedType, copies it to the view model and runs the
 * model's update command. Apply writes the choice onto the first page of the navigation stack when
 * that page is an AddNewTaskPage, then pops. The save image instead broadcasts the choice as
 * "WorkTypeSelected" and closes the modal. If no row was tapped, Apply and Save both fall back to
 * the view model's SelectedWorkType, which may come from the id passed to the constructor.
 */
using System;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View.CreateTask
{
    public partial class SelectWorkTypePage : ContentPage
    {
        private readonly SelectWorkTypeViewModel _oModel = null;
        private WorkType _selectedType = null;
        private TapGestureRecognizer _tgrCloseClick;
        private TapGestureRecognizer _tgrSaveClick;


        public SelectWorkTypePage(string worktypeId = null)
        {
            InitializeComponent();
            _oModel = new SelectWorkTypeViewModel(worktypeId);
            BindingContext = _oModel;

            _tgrCloseClick = new TapGestureRecognizer();
            _tgrCloseClick.Tapped += TgrOnCloseClick;
            imgClose.GestureRecognizers.Add(_tgrCloseClick);


            _tgrSaveClick = new TapGestureRecognizer();
            _tgrSaveClick.Tapped += TgrOnSaveClick;
            imgSave.GestureRecognizers.Add(_tgrSaveClick);
        }

        private void ListItem_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            _selectedType = e.Item as WorkType;

           
            _oModel.SelectedWorkType = _selectedType;
            _oModel.UpdateCommand.Execute(null);

            // Clearing the selection removes the row highlight, so the next tap starts from an
            // unselected list.
            listWorkType.SelectedItem = null;
        }

        private void ButtonApply_OnClicked(object sender, EventArgs e)
        {
            // Only the root page is checked; if it is another page type, the choice is not written
            // back but the page still pops.
            AddNewTaskPage taskPage = Navigation.NavigationStack[0] as AddNewTaskPage;
            if (_selectedType == null)
            {
                _selectedType = _oModel.SelectedWorkType;
            }
            if (taskPage != null)
            {
                taskPage.SelectedWorkType = _selectedType;
                taskPage.IsWorkTypeSelected = true;
            }
            // Apply pops the navigation stack, whereas close and save pop the modal stack.
            Navigation.PopAsync(true);
        }

        private async void TgrOnCloseClick(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void TgrOnSaveClick(object sender, EventArgs e)
        {
            if (_selectedType == null)
            {
                _selectedType = _oModel.SelectedWorkType;
            }
            MessagingCenter.Send(this, "WorkTypeSelected", _selectedType);
            await Navigation.PopModalAsync();
        }
    }
}
