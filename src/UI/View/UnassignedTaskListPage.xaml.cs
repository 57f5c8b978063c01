/*
 * Shows the unassigned task list. The page builds its view model and loads the data on a
 * background thread the first time it appears. On later appearances it either reloads or only
 * refilters, depending on public flags. While visible it subscribes to cell messages about status
 * and assignee changes, and it drops both subscriptions when it disappears so handlers don't pile
 * up. Tapping a task opens its detail page, toolbar items open the filter and search pages, and
 * the back button asks before ending the process.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Android.OS;
using Toasts.Forms.Plugin.Abstractions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Forms.Controls;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    /// <summary>
    /// Xaml page to display Unassigned tasks
    /// </summary>
    public partial class UnassignedTaskListPage : ContentPage
    {
        /// <summary>
        /// True until the first OnAppearing; later appearances follow the refresh flags instead of
        /// doing a full load.
        /// </summary>
        private bool _firstTimeLoad = true;
        /// <summary>
        /// Allows one list tap to navigate per appearance. It is cleared by the tap and set again
        /// in OnAppearing, so quick repeated taps push only one detail page.
        /// </summary>
        private bool _flagGesture = true;
        private readonly UnassignedTaskListViewModel _oModel;
        private IAnalyticsService _analytics;
        /// <summary>
        /// Flags that OnAppearing reads on return visits and then clears.
        /// </summary>
        public bool IsUpdateCalendar { get; set; }
        public bool IsOnlyRefreshList { get; set; }
        public bool IsReloadData { get; set; }

        public UnassignedTaskListPage()
        {
            InitializeComponent();
            _analytics = DependencyService.Get<IAnalyticsService>();
            Style = Common.GetNavigationBarStyle();

            _oModel = new UnassignedTaskListViewModel();
            this.BindingContext = _oModel;

            // The filled filter icon shows whenever a task filter is applied, so the toolbar
            // reflects the filter state from the start.
            Device.BeginInvokeOnMainThread(() =>
            {
                ToolFilter.Icon = Common.IsTaskFilerApplied(true) ? "icn_topbar_filter_fill.png" : "icn_topbar_filter.png";
            });
        }

        /// <summary>
        /// Waits the given number of milliseconds, then runs the action; a null action is skipped.
        /// </summary>
        protected static async Task WaitAndExecute(int milisec, Action actionToExecute)
        {
            await Task.Delay(milisec);
            actionToExecute?.Invoke();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_CLOSE, "UnAssignedTask List Page");

            MessagingCenter.Unsubscribe<UnassignedTaskFastCell, string>(this, "ApplyFilter");
            MessagingCenter.Unsubscribe<UnassignedTaskFastCell, bool>(this, "ChangeAssignee");
        }

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var answer = await DisplayAlert(AppResource.ExitApp, AppResource.ExitMessage, AppResource.Yes, AppResource.No);
                if (answer)
                {
                    Process.KillProcess(Process.MyPid());
                }
            });
            // Returning true stops the default back navigation, so only a Yes in the dialog ends
            // the process.
            return true;
        }

        protected override async void OnAppearing()
        {
            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_OPEN, "UnAssignedTask List Page");

            MessagingCenter.Subscribe<UnassignedTaskFastCell, string>(this, "ApplyFilter", ApplyFilterToList);
            MessagingCenter.Subscribe<UnassignedTaskFastCell, bool>(this, "ChangeAssignee", ChangeAssignee);
            _flagGesture = true;
            if (_firstTimeLoad)
            {
                _firstTimeLoad = false;

                // GetData runs off the UI thread, and the main stack is made visible only after it
                // returns.
                await Task.Run(() =>
                {
                    _oModel.GetData.Execute(null);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        stackMain.IsVisible = true;
                    });
                });
            }
            else
            {
                // When both flags are set, the page does a full reload and clears both flags,
                // which also keeps the next check from refiltering. When only IsReloadData is set,
                // neither branch runs and that flag stays set.
                if (IsReloadData && IsOnlyRefreshList)
                {
                    await Task.Run(() =>
                    {
                        Common.DisplayLoader(true);
                        _oModel.GetData.Execute(null);
                    });
                    IsOnlyRefreshList = false;
                    IsReloadData = false;
                }

                // When only a refresh is requested, the loaded data is refiltered without being
                // fetched again.
                if (IsOnlyRefreshList && !IsReloadData)
                {
                    Common.DisplayLoader(true);
                    _oModel.FilterData.Execute(null);
                    IsOnlyRefreshList = false;
                }

            }
            base.OnAppearing();

            _analytics.Track(EnumAnalytics.UnAssignedTaskListPage);

            Device.BeginInvokeOnMainThread(() =>
            {
                ToolFilter.Icon = Common.IsTaskFilerApplied(true) ? "icn_topbar_filter_fill.png" : "icn_topbar_filter.png";
            });
        }

        /// <summary>
        /// Will Update Status of Task from Cell itself
        /// </summary>
        void ApplyFilterToList(UnassignedTaskFastCell obj, string newStatus)
        {
            // The message has the form "id|status". For example, "42|3" gives task id "42" and
            // status 3, and status 3 selects the marked-as-done toast. SingleOrDefault throws if
            // several tasks share the id, so the id must match at most one task.
            string taskId = newStatus.Split('|')[0];
            int taskStatus = Convert.ToInt32(newStatus.Split('|')[1]);
            var t = _oModel.TaskList.EmployeeTasks.SingleOrDefault(x => x.Id == taskId);
            t.Status = taskStatus;

            Device.BeginInvokeOnMainThread(() =>
            {

                _oModel.FilterData.Execute(null);    //Required to update grouping list in local db
                Common.DisplayLoader(false);
                if (taskStatus == 3)
                    Common.ShowToast(AppResource.TaskMarkAsDoneSuccessfully, ToastNotifyDuration.Long);
                else
                    Common.ShowToast(AppResource.TaskMarkAsUnDone, ToastNotifyDuration.Long);
            });
        }

        void ChangeAssignee(UnassignedTaskFastCell arg1, bool status)
        {
            Navigation.PushAsync(new SelectEmployeePage(arg1.TaskDetails));
            _analytics.Track(EnumAnalytics.UnAssignedTaskFilter, "UnAssignedTask Details", "Assigned Click");
        }

        void ListTask_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (!Common.IsNetworkAvailable())
            {
                (sender as ListView).SelectedItem = null;
                Common.ShowToast(AppResource.NoInternet, ToastNotifyDuration.Long);
                return;
            }

            if (_flagGesture == false)
                return;

            _flagGesture = false;

            if (e.Item == null)
                return;

            // Only the tapped TaskDetails' Id goes to the detail page. Clearing the selection lets
            // the same row be tapped again later.
            Navigation.PushAsync(new TaskDetailPage((e.Item as BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task.TaskDetails).Id));
            (sender as ListView).SelectedItem = null;
        }

        void MenuItem_OnClicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new UnAssignedTaskFilter());
        }

        void Search_OnClicked(object sender, EventArgs e)
        {
            // Passes the view model's current task list to the search page.
            Navigation.PushAsync(new SearchPage(HomePage.TASKS, _oModel.TasksList, true));
        }

        private async void OnRefresh_Clicked(object sender, EventArgs e)
        {
            if (Common.IsNetworkAvailable())
            {
                // A manual refresh reloads on a background thread, and only when a network is
                // available.
                await Task.Run(() => { _oModel.GetData.Execute(null); });
            }
            else
            {
                Common.ShowToast(AppResource.NoInternet, ToastNotifyDuration.Long);
            }
        }
    }
}
