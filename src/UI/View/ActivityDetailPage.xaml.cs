/*
 * Shows one activity's details and task list, bound to a view model built from the activity passed
 * to the constructor. Each time the page appears it calls GetActivityDetails and subscribes to
 * "ActivityTask" messages from the view model, which carry the task list. The subscription is
 * dropped when the page disappears. Task labels are rebuilt on the main thread. A tapped label
 * opens its task, and the attendance button opens the participant list, unless the network is
 * unavailable.
 */
using System;
using System.Collections.Generic;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Activities;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class ActivityDetailPage : ContentPage
    {
        readonly ActivityDetail _activityDetail;
        readonly ActivityDetailViewModel _viewModel;

        public ActivityDetailPage(ActivityDetail activityDetail)
        {
            InitializeComponent();
            _activityDetail = activityDetail;
            _viewModel = new ActivityDetailViewModel(_activityDetail);
            BindingContext = _viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.GetActivityDetails();
            // Paired with the Unsubscribe in OnDisappearing, so a hidden page does not handle task
            // messages.
            MessagingCenter.Subscribe<ActivityDetailViewModel, List<DataAccess.Model.Task.TaskDetails>>(this, "ActivityTask", AddTaskDetail);
        } 

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<ActivityDetailViewModel, List<DataAccess.Model.Task.TaskDetails>>(this, "ActivityTask");
        }

        private void Home_OnClicked(object sender, EventArgs e)
        {
            Navigation.PopToRootAsync();
        }


        void AddTaskDetail(ActivityDetailViewModel viewModel, List<DataAccess.Model.Task.TaskDetails> tasks)
        {
            // Label changes are posted to the main thread because they touch the visual tree.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Existing labels are cleared first, so a repeated message replaces the list
                // instead of appending to it. A null or empty list leaves the stack empty but
                // still visible.
                if (ActivityStackTasks.Children.Count > 0)
                {
                    ActivityStackTasks.Children.Clear();
                }
                List<Label> labels = new List<Label>();

                if (tasks != null && tasks.Count > 0)
                {
                    // One recognizer is shared by all labels; the tapped label arrives as the
                    // sender.
                    TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.Tapped += TgrTask_Tapped;
                    foreach (DataAccess.Model.Task.TaskDetails task in tasks)
                    {
                        var label = new LabelExt
                        {
                            CustomFont = Fonts.RobotoLight.ToString(),
                            FontFamily = Fonts.RobotoLight.ToString(),
                            FontSize = 16,
                            Text = task.WorkType.Name,
                            TextColor = Color.FromHex("#1795D7"),
                            StyleId = task.Id
                        };
                        label.GestureRecognizers.Add(tapGestureRecognizer);
                        labels.Add(label);
                    }
                }
                labels.ForEach(t => ActivityStackTasks.Children.Add(t));
                ImgTaskToggle.RotateTo(0, 300);
                ActivityStackTasks.IsVisible = true;
            });
        }

        void TgrTask_Tapped(object sender, System.EventArgs e)
        {
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            LabelExt label = sender as LabelExt;
            
            // Senders that are not a LabelExt are ignored.
            if (label != null) Navigation.PushAsync(new TaskDetailPage(label.StyleId));
        }
        
        void BtnMarkAttendence_Clicked(System.Object sender, System.EventArgs e)
        {
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            // Only the first day is passed; the title joins Code and Name, e.g. "A1 - Intake".
            Navigation.PushAsync(new ParticipantListPage(_viewModel.ActivityDetailData.Days[0],_activityDetail.Code + " - " + _activityDetail.Name));
        }
    }
}
