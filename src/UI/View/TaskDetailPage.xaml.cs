/*
 * Shows one task with its comment thread, links to its booking or rental, and edit, delete and
 * reassign actions, and writes status and comment changes back into the task list page at the root
 * of the navigation stack. The view model reports results through MessagingCenter messages
 * ("Done", "Error", "Update", "TaskDelete", "TaskNotAccessible", and "ChangeAssignee" from
 * EmployeeInfo), and each message is routed to a handler here. Subscriptions are dropped in
 * OnDisappearing and restored in OnAppearing when the page comes back from a child page;
 * _subscriptionCount tells a first appearance from a return. _flagGesture blocks repeated
 * navigation taps until the page appears again, and _isDataLoading keeps the toolbar actions off
 * until the first comment load finishes.
 */
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Booking;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskComment;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Xamarin.Essentials;
using Xamarin.Forms;
using XLabs.Forms.Controls;
using TaskListPage = BELLERA.BRIRITRO.TaskFlow.UI.View.TaskListPage;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class TaskDetailPage : ContentPage
    {
        /// <summary>
        /// View model taken from the page's BindingContext after InitializeComponent; every handler
        /// reads the current task through its TaskDetail.
        /// </summary>
        private readonly TaskDetailPageViewModel _oModel;
        /// <summary>
        /// Tells a first appearance from a return. OnAppearing raises it from 0 to 1 only the first
        /// time, each navigation push made here adds one, and each OnDisappearing takes one away.
        /// Example: first appear 0 to 1, tap the booking link 1 to 2, page disappears 2 to 1,
        /// return sees 1 and resubscribes and reloads.
        /// </summary>
        private int _subscriptionCount;
        /// <summary>
        /// Analytics tracker resolved once through DependencyService and used for screen and action
        /// events.
        /// </summary>
        private IAnalyticsService _analytics;
        /// <summary>
        /// Takes the task id and wires up every message handler before the XAML is built.
        /// </summary>
        public TaskDetailPage(string id)
        {
            // The id is stored statically on the view model type before InitializeComponent, after
            // which the BindingContext is cast to that view model.
            TaskDetailPageViewModel.SetTaskID(id);
            _analytics = DependencyService.Get<IAnalyticsService>();
            // These subscriptions cover the first appearance; OnAppearing skips subscribing when
            // _subscriptionCount is 0.
            MessagingCenter.Subscribe<TaskDetailPageViewModel, string>(this, "Done", AddComments);
            MessagingCenter.Subscribe<TaskDetailPageViewModel, string>(this, "Error", OnErrorInLoadingData);
            MessagingCenter.Subscribe<TaskDetailPageViewModel, int>(this, "Update", UpdateListFlagForUpdate);
            MessagingCenter.Subscribe<TaskDetailPageViewModel, bool>(this, "TaskDelete", OnTaskDeleteCompleted);
            MessagingCenter.Subscribe<TaskDetailPageViewModel, string>(this, "TaskNotAccessible", OnTaskAccessError);
            MessagingCenter.Subscribe<EmployeeInfo, string>(this, "ChangeAssignee", ChangeAssignee);
            InitializeComponent();
            entryComment.HeightRequest = buttonComment.Height;
            // The cast assumes the XAML BindingContext is a TaskDetailPageViewModel; any other
            // type throws here.
            _oModel = (TaskDetailPageViewModel)BindingContext;
        }

        /// <summary>
        /// On a return from a child page, restores the subscriptions removed in OnDisappearing,
        /// reloads the task and marks the root list for reload.
        /// </summary>
        protected override void OnAppearing()
        {
            if (App.EventLogManager.IsStartTracingEvents) App.EventLogManager.AddLog(TracingEvent.SCREEN_OPEN, "TaskDetailPage");
            // A count of 0 means the constructor's subscriptions are still active, so only the
            // count is raised and no reload is started.
            if (_subscriptionCount == 0)
            {
                _subscriptionCount++;
            }
            else
            {
                // Re-adds the same six subscriptions that OnDisappearing removed, with the same
                // sender and argument types, so the unsubscribe calls match them.
                MessagingCenter.Subscribe<TaskDetailPageViewModel, string>(this, "Error", OnErrorInLoadingData);
                MessagingCenter.Subscribe<TaskDetailPageViewModel, string>(this, "Done", AddComments);
                MessagingCenter.Subscribe<TaskDetailPageViewModel, int>(this, "Update", UpdateListFlagForUpdate);
                MessagingCenter.Subscribe<TaskDetailPageViewModel, bool>(this, "TaskDelete", OnTaskDeleteCompleted);
                MessagingCenter.Subscribe<TaskDetailPageViewModel, string>(this, "TaskNotAccessible", OnTaskAccessError);
                MessagingCenter.Subscribe<EmployeeInfo, string>(this, "ChangeAssignee", ChangeAssignee);
                // Reloads the task, which leads to a "Done" message and a rebuilt comment list
                // through AddComments.
                _oModel.TaskDetails.Execute(null);
                // Only the first page of the stack is checked; a root of any other type is not
                // flagged.
                if (Navigation.NavigationStack[0].GetType() == typeof(UnassignedTaskListPage))
                {
                    UnassignedTaskListPage oContentView = (UnassignedTaskListPage)Navigation.NavigationStack[0];
                    oContentView.IsReloadData = true;
                    oContentView.IsOnlyRefreshList = true;
                }
                else if (Navigation.NavigationStack[0].GetType() == typeof(TaskListPage))
                {
                    TaskListPage oContentView = (TaskListPage)Navigation.NavigationStack[0];
                    oContentView.IsReloadData = true;
                    oContentView.IsOnlyRefreshList = true;
                }
            }
            // Re-enables the link, edit and attachment taps that were turned off when they
            // navigated away.
            _flagGesture = true; //to be set for next clicked seen.
            base.OnAppearing();
            _analytics.Track(EnumAnalytics.TaskDetailpage);
        }

        /// <summary>
        /// Removes every MessagingCenter subscription so a hidden page gets no messages while a
        /// child page is on top.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (App.EventLogManager.IsStartTracingEvents) App.EventLogManager.AddLog(TracingEvent.SCREEN_CLOSE, "TaskDetailPage");
            MessagingCenter.Unsubscribe<TaskDetailPageViewModel, string>(this, "Done");
            MessagingCenter.Unsubscribe<TaskDetailPageViewModel, int>(this, "Update");
            MessagingCenter.Unsubscribe<TaskDetailPageViewModel, string>(this, "Error");
            MessagingCenter.Unsubscribe<TaskDetailPageViewModel, bool>(this, "TaskDelete");
            MessagingCenter.Unsubscribe<TaskDetailPageViewModel, string>(this, "TaskNotAccessible");
            MessagingCenter.Unsubscribe<EmployeeInfo, string>(this, "ChangeAssignee");
            // Balances the increment made by the push that hid the page, or by the first
            // appearance.
            _subscriptionCount--;
        }

        /// <summary>
        /// Handles the "ChangeAssignee" message by opening employee selection for the current task.
        /// </summary>
        private void ChangeAssignee(EmployeeInfo arg1, string arg2)
        {
            // Client dispatchers and users outside the task's work group cannot reassign, so the
            // message is ignored.
            if (App.UserType == UserType.ClientDispatcher || !Common.IsWorkGroupAssigned(_oModel.TaskDetail.WorkType.WorkGroup.Id))
            {
                return;
            }
            Navigation.PushAsync(new SelectEmployeePage(_oModel.TaskDetail));
            // Counted so that the OnDisappearing caused by this push leaves the count above 0 and
            // the return resubscribes.
            _subscriptionCount++;
            _analytics.Track(EnumAnalytics.TaskDetailpage, "Reassigned Click");
        }

        /// <summary>
        /// Copies a new status into the matching task of the root list's view model and re-runs its
        /// filter, so the list shows the change without a reload.
        /// </summary>
        private void UpdateListFlagForUpdate(TaskDetailPageViewModel obj, int newStatus)
        {
            try
            {
                // An UnassignedTaskListPage root holds its tasks in an
                // UnassignedTaskListViewModel; any other root is cast to TaskListPage.
                if (Navigation.NavigationStack[0].GetType() == typeof(UnassignedTaskListPage))
                {
                    UnassignedTaskListPage oContentView = (UnassignedTaskListPage)Navigation.NavigationStack[0];
                    UnassignedTaskListViewModel oModel = oContentView.BindingContext as UnassignedTaskListViewModel;
                    // SingleOrDefault gives null when the task is not in the list, and throws on
                    // duplicate ids; both cases end in the catch below.
                    var task = oModel.TaskList.EmployeeTasks.SingleOrDefault(t => t.Id == _oModel.TaskDetail.Id);
                    task.Status = newStatus;
                    oModel.FilterData.Execute(null);
                    oContentView.IsOnlyRefreshList = true;
                }
                else
                {
                    // This branch casts without checking, so an unexpected root type throws and is
                    // caught below.
                    TaskListPage oContentView = (TaskListPage)Navigation.NavigationStack[0];
                    TaskflowMainPageViewModel oModel = oContentView.BindingContext as TaskflowMainPageViewModel;
                    var task = (oModel.TaskList as TaskListResponse).EmployeeTasks.SingleOrDefault(t => t.Id == _oModel.TaskDetail.Id);
                    task.Status = newStatus;
                    oModel.FilterData.Execute(null);
                    oContentView.IsOnlyRefreshList = true;
                }
                // A status of 1 is reported as done; every other value is reported as to-do.
                _analytics.Track(EnumAnalytics.TaskDetailpage, "Task Details", newStatus == 1 ? "Marked as done" : "Marked ToDo");
            }
            catch (Exception e)
            {
                // Failures are only written to the console, so the root list keeps its old status.
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Handles the "Done" message: rebuilds the comment list from TaskDetail.Attachments, hooks
        /// the booking or rental link, and, when a new comment was posted, scrolls to the comments
        /// and copies them into the root list.
        /// </summary>
        private void AddComments(TaskDetailPageViewModel taskDetailPageViewModel, string newMessage)
        {
            // The loader is shown for the whole rebuild and hidden in the finally block even when
            // building fails.
            Common.DisplayLoader(true);
            try
            {
                List<Grid> listComment = new List<Grid>();
                if (_oModel.TaskDetail != null && _oModel.TaskDetail.Attachments != null && _oModel.TaskDetail.Attachments.Any())
                {
                    bool isLast = false;
                    Console.WriteLine("Total comments:" + _oModel.TaskDetail.Attachments.Count);
                    // Newest comments come first, by DateToCompare.
                    var dt = _oModel.TaskDetail.Attachments.OrderByDescending(p => p.DateToCompare);
                    int counter = 0;
                    foreach (var c in dt)
                    {
                        // Count() re-enumerates the ordered sequence on each pass; the counter
                        // marks the final element. With 3 comments, counter 2 sets isLast so that
                        // grid gets a transparent separator.
                        if (counter == dt.Count() - 1) isLast= true;
                        listComment.Add(GetCommentLayout(c, isLast));
                        counter++;
                    }
                }
                // The built grids are put into the visual tree on the main thread; the finally
                // block below does not wait for this queued work.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The title count is updated only when comments exist. With zero comments, or
                    // no comment list, it keeps its previous text.
                    if (_oModel.TaskDetail.Attachments?.Count > 0)
                    {
                        stackCommentTitleTasks.Text = AppResource.Comments + " (" + _oModel.TaskDetail.Attachments.Count + ")";
                    }
                    // The first child is kept and everything after it is removed, so older comment
                    // grids are not shown twice after a reload.
                    if(stackCommentList.Children.Count > 1)
                    {
                        var view = stackCommentList.Children[0];
                        stackCommentList.Children.Clear();
                        stackCommentList.Children.Add(view);
                    }
                    listComment.ForEach(c => stackCommentList.Children.Add(c));

                    // Task type 0 links to booking details; every other type links to rental
                    // details.
                    if (_oModel.TaskDetail.Type == 0)
                        _tgr.Tapped += Tgr_Tapped;
                    else
                        _tgr.Tapped += TgrRental_Tapped;

                    // The shared _tgr recognizer is the one the booking label uses to open the
                    // linked page.
                    labelBookingInfo.GestureRecognizers.Add(_tgr);

                    // An empty or whitespace message means a plain load; otherwise a comment was
                    // just added.
                    if (!string.IsNullOrWhiteSpace(newMessage))
                    {
                        scrollMain.ScrollToAsync(0, stackCommentList.Y, true);

                        // Only a TaskListPage root gets the new comments; other roots are left
                        // unchanged.
                        if (Navigation.NavigationStack[0] is TaskListPage oContentView)
                        {
                            var oModel = oContentView.BindingContext as TaskflowMainPageViewModel;
                            // Stops the queued work when the root's list is missing or is not a
                            // TaskListResponse, since the task cannot be found in it.
                            if (oModel != null &&
                                (oModel.TaskList == null ||
                                 oModel.TaskList.GetType() != typeof(TaskListResponse))) return;

                            TaskListResponse taskList = oModel?.TaskList as TaskListResponse;
                            var task = taskList?.EmployeeTasks.SingleOrDefault(t => t.Id == _oModel.TaskDetail.Id);
                            // Copies the comment list reference so the root list shows the new
                            // comments without a server reload.
                            if (task != null) task.Attachments = _oModel.TaskDetail.Attachments;
                            oContentView.IsOnlyRefreshList = true;
                        }                                      
                    }
                });
            }
            catch (Exception ex)
            {
                Logger.Log("Error in AddComments : ", ex);
            }
            finally
            {
                // Marks loading as finished, which enables the Delete, Home and Edit actions.
                Common.DisplayLoader(false);
                _isDataLoading = false;
                SetToolBarIcons();
            }
        }

        /// <summary>
        /// Removes the Edit and Delete toolbar items unless the task is of type 4, the user is not
        /// a client dispatcher and the user belongs to the task's work group. Example: a type 0
        /// task always loses both items.
        /// </summary>
        private void SetToolBarIcons()
        {
            // By De Morgan this is true when any one of the three conditions for keeping the items
            // fails.
            if (!(_oModel.TaskDetail.Type == 4 && App.UserType != UserType.ClientDispatcher) || !Common.IsWorkGroupAssigned(_oModel.TaskDetail.WorkType.WorkGroup.Id))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ToolbarItems.Remove(ToolEdit);
                    ToolbarItems.Remove(ToolDelete);
                });
            }
        }

        /// <summary>
        /// Handles the "TaskDelete" message: on success marks the root list for a full reload and
        /// returns to it; on failure shows a toast and stays.
        /// </summary>
        private void OnTaskDeleteCompleted(TaskDetailPageViewModel arg1, bool success)
        {
            if (success)
            {
                // Only TaskListPage and UnassignedTaskListPage roots are handled; with any other
                // root a successful delete does not navigate.
                if (Navigation.NavigationStack[0].GetType() == typeof(TaskListPage))
                {
                    TaskListPage oContentView = (TaskListPage)Navigation.NavigationStack[0];
                    oContentView.IsReloadData = true;
                    oContentView.IsOnlyRefreshList = true;
                    Navigation.PopToRootAsync();
                }
                else if (Navigation.NavigationStack[0].GetType() == typeof(UnassignedTaskListPage))
                {
                    UnassignedTaskListPage oContentView = (UnassignedTaskListPage)Navigation.NavigationStack[0];
                    oContentView.IsReloadData = true;
                    oContentView.IsOnlyRefreshList = true;
                    Navigation.PopToRootAsync();
                }
            }
            else
            {
                Common.ShowToast(AppResource.TaskSaveError, 2);
            }
        }

        /// <summary>
        /// Handles "TaskNotAccessible" by telling the user and leaving the page.
        /// </summary>
        private void OnTaskAccessError(TaskDetailPageViewModel arg1, string arg2)
        {
            Device.BeginInvokeOnMainThread(async () => {
                // With a null accept button the alert has only the Ok cancel button, which returns
                // false, so the pop below runs once the alert is closed.
                var result = await DisplayAlert(AppResource.Error, AppResource.NoAuthorisedForTask, null, AppResource.Ok);
                if (!result)
                {
                    if (Navigation.NavigationStack.Count > 1)
                        await Navigation.PopAsync();
                }
            });
        }

        /// <summary>
        /// One recognizer for the booking label; AddComments attaches the booking or rental handler
        /// depending on the task type.
        /// </summary>
        private readonly TapGestureRecognizer _tgr = new TapGestureRecognizer();
        /// <summary>
        /// True while a navigating tap may run; each such tap clears it, and OnAppearing sets it
        /// again.
        /// </summary>
        private bool _flagGesture = true;
        /// <summary>
        /// True until the first AddComments call finishes; Delete, Home and Edit do nothing while
        /// it is true.
        /// </summary>
        private bool _isDataLoading = true;
        
        /// <summary>
        /// Opens the booking linked through SubjectId, provided the network is available and a
        /// booking exists.
        /// </summary>
        private void Tgr_Tapped(object sender, EventArgs e)
        {
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            // The label showing AppResource.NoBookingFound is not a link; this check comes before
            // _flagGesture is cleared, so it does not block later taps.
            if ((sender as Label).Text == AppResource.NoBookingFound) return;
            if (!_flagGesture)
                return;
            // Cleared before pushing so a second quick tap does not open the page twice.
            _flagGesture = false;
            if (_oModel != null)
            {
                Navigation.PushAsync(new BookingDetailPage(_oModel.TaskDetail.SubjectId));
                _subscriptionCount++;

                _analytics.Track(EnumAnalytics.TaskDetailpage, "Linking redirection", "Task to Booking");
            }
        }

        /// <summary>
        /// Opens the rental linked through SubjectId, with the same network check and tap lock as
        /// the booking link.
        /// </summary>
        private void TgrRental_Tapped(object sender, EventArgs e)
        {
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            if (!_flagGesture)
                return;
            // The lock is cleared before the sender check, so a sender that is not a LabelExt
            // opens nothing and taps stay blocked until the page appears again.
            _flagGesture = false;
            if (sender is LabelExt label)
            {
                Navigation.PushAsync(new RentalDetailPage(_oModel.TaskDetail.SubjectId));
                _subscriptionCount++;

                _analytics.Track(EnumAnalytics.TaskDetailpage, "Linking redirection", "Task to Rental");
            }
        }

        /// <summary>
        /// Opens the editor for the comment whose id is stored in the tapped edit area's StyleId,
        /// set in GetEditImage.
        /// </summary>
        private void EditComment_Tapped(object sender, EventArgs e)
        {
            if (!_flagGesture)
                return;
            _flagGesture = false;
            // Each comment that matches the id opens an editor page and raises the count.
            var stack = sender as StackLayout;
            foreach (var taskComment in _oModel.TaskDetail.Attachments)
            {
                if (taskComment.Id.Equals(stack.StyleId))
                {
                    Navigation.PushAsync(new EditCommentPage(taskComment));

                    _analytics.Track(EnumAnalytics.TaskDetailpage, "Edit Comment", "Clicked");
                    
                    _subscriptionCount++;
                }
            }
        }

        /// <summary>
        /// Asks for confirmation, then deletes the task through the view model; the result arrives
        /// later as the "TaskDelete" message.
        /// </summary>
        private async void Delete_OnClicked(object sender, EventArgs e)
        {
            if (!_isDataLoading)
            {
                var deleteConfirm = await DisplayAlert(AppResource.Confirmation,
                    AppResource.DeleteConfiramtion + " " + _oModel.TaskDetail.WorkTypeName + " ? ", AppResource.Delete,
                    AppResource.Cancel);
            
                if (deleteConfirm)
                {
                    _oModel.DeleteTaskCommand.Execute(null);
                }

                // The delete event is tracked whether or not the user confirmed.
                _analytics.Track(EnumAnalytics.TaskDetailpage, "Task Details", "Deleted");
            }
        }

        /// <summary>
        /// Switches a comment's time label between short and full time. The StyleId holds
        /// "commentId|state", where state 0 means the short time is shown. Example: "c7|0" shows
        /// FullDisplayTime and becomes "c7|1", and the next tap goes back.
        /// </summary>
        private void Time_Tapped(object sender, EventArgs e)
        {
            Label timeLbl = sender as Label;
            var taskComment =
                _oModel.TaskDetail.Attachments.Where(bookingCommentDetail =>
                    bookingCommentDetail.Id.Equals(timeLbl.StyleId.Split('|')[0]));
            foreach (var comment in taskComment)
            {
                // The state is read again from the StyleId on each matching comment; it is only
                // rewritten inside the branch.
                if (Convert.ToInt32(timeLbl.StyleId.Split('|')[1]) == 0)
                {
                    timeLbl.Text = comment.FullDisplayTime;
                    timeLbl.StyleId = comment.Id + "|1";
                }
                else
                {
                    timeLbl.Text = comment.CommentDisplayTime;
                    timeLbl.StyleId = comment.Id + "|0";
                }
            }
        }

        /// <summary>
        /// Returns to the root page once the first load has finished.
        /// </summary>
        private void Home_OnClicked(object sender, EventArgs e)
        {
            if (!_isDataLoading)
            {
                Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// Opens the task editor modally with the current task, once loading has finished.
        /// </summary>
        private void Edit_OnClicked(object sender, EventArgs e)
        {
            if (!_isDataLoading)
            {
                AddNewTaskPage addNewTaskPage = new AddNewTaskPage();
                addNewTaskPage.SetTaskData(_oModel.TaskDetail);
                Navigation.PushModalAsync(addNewTaskPage);
                _subscriptionCount++;
            }
        }

        /// <summary>
        /// Builds the tappable attachment row for a comment; its StyleId carries the attachment id
        /// that AttachmentTapped puts in the download URL.
        /// </summary>
        private StackLayout GetAttachmentLayout(EmployeeTaskAttachment employeeTaskAttachment)
        {
            StackLayout attachmentLayout = new StackLayout();
            attachmentLayout.Orientation = StackOrientation.Horizontal;
            attachmentLayout.Spacing = 5;
            attachmentLayout.StyleId = employeeTaskAttachment.Id;
            attachmentLayout.Margin = new Thickness(0, 5, 0, 0);
            // Comments without a file name keep the row but hide it.
            attachmentLayout.IsVisible = !string.IsNullOrEmpty(employeeTaskAttachment.FileName);

            LabelExt attachmentName = new LabelExt
            {
                CustomFont = Fonts.MontserratLight.ToString(),
                FontFamily = Fonts.MontserratLight.ToString(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(LabelExt)),
                Text = employeeTaskAttachment.FileName,
                TextColor = Color.FromHex("#1795D7")
            };

            Image imgAttachment = new Image()
            {
                Source = "ic_attachment.png",
                StyleId = employeeTaskAttachment.Id,
                HeightRequest = 20,
                WidthRequest = 20
            };
            attachmentLayout.Children.Add(imgAttachment);
            attachmentLayout.Children.Add(attachmentName);

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += AttachmentTapped;
            attachmentLayout.GestureRecognizers.Add(tapGestureRecognizer);
            return attachmentLayout;
        }
        /// <summary>
        /// Opens the tapped attachment from the document service in the device's external handler,
        /// using the row's StyleId as the attachment id.
        /// </summary>
        private void AttachmentTapped(object sender, EventArgs e)
        {
            if (!_flagGesture)
                return;
            _flagGesture = false;
            var stack = sender as StackLayout;
            string wsdlUrl = Core.Properties.GetApplicationProperty("WSDLURL", true)?.ToString();
            string attachmentService = "WebShopDocumentService.svc/EmployeeTaskAttachments/";
            string webshopId = Core.Properties.GetApplicationProperty("WEBSHOPID", true)?.ToString() + "/en/";
            // The URL is the WSDLURL setting, the service path, the WEBSHOPID setting with "/en/",
            // then the id; a missing setting adds nothing to the string.
            var serviceurl = wsdlUrl + attachmentService + webshopId + stack.StyleId;
            Device.OpenUri(new Uri(serviceurl));

            _analytics.Track(EnumAnalytics.TaskDetailpage, "Attachment opened", "Task");
        }
        /// <summary>
        /// Shows a task-not-found alert and leaves the page once it is closed, unless this is the
        /// only page on the stack.
        /// </summary>
        private void ShowExitDialog()
        {
            Device.BeginInvokeOnMainThread(async () => {
                var result = await DisplayAlert("Error", "Task not found.", null, "Ok");
                if (!result)
                {
                    if (Navigation.NavigationStack.Count > 1)
                        await Navigation.PopAsync();
                }
            });
        }
        /// <summary>
        /// Handles the "Error" message; the message text is not shown, only the fixed
        /// task-not-found alert.
        /// </summary>
        private void OnErrorInLoadingData(TaskDetailPageViewModel taskDetailPageViewModel, string newMessage)
        {
            ShowExitDialog();
        }

        /// <summary>
        /// Builds a round avatar with the author's uppercased first letter, used when no employee
        /// photo could be loaded.
        /// </summary>
        private Core.CustomRenderer.CurvedCornersLabel GetNameInitialView(EmployeeTaskAttachment employeeTaskAttachment)
        {
            // Falls back to the first letter of the unknown-user text when the name is null or
            // empty; the same letter selects the circle color through Common.GetCircleColor.
            var commentInitial = !string.IsNullOrEmpty(employeeTaskAttachment.FullName) ? employeeTaskAttachment.FullName.Trim().Substring(0, 1) : AppResource.UnknownUser.Trim().Substring(0, 1);
            var userInitial = new Core.CustomRenderer.CurvedCornersLabel
            {
                HeightRequest = 36,
                WidthRequest = 36,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = commentInitial.ToUpper(),
                CurvedBackgroundColor = Color.FromHex(Common.GetCircleColor(commentInitial)),
                CurvedCornerRadius = 18,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = Fonts.MontserratLight.ToString(),
                FontSize = Device.GetNamedSize(NamedSize.Medium, this),
                TextColor = Color.White
            };
            return userInitial;
        }

        /// <summary>
        /// Builds a 36 by 36 round avatar from the downloaded photo bytes.
        /// </summary>
        private CircleImage GetCircleImage(byte[] imageData)
        {
            return new CircleImage()
            {
                HeightRequest = 36,
                WidthRequest = 36,
                Source = imageData.ToImageSource(),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start
            };
        }

        /// <summary>
        /// Builds the edit icon area, visible only on comments written by the logged-in employee;
        /// its StyleId is the comment id read by EditComment_Tapped.
        /// </summary>
        private StackLayout GetEditImage(EmployeeTaskAttachment employeeTaskAttachment)
        {
            StackLayout editStackLayout = new StackLayout() { Orientation = StackOrientation.Horizontal };
            editStackLayout.IsVisible = employeeTaskAttachment.EmployeeId == App.Employee.EmployeeId;
            editStackLayout.StyleId = employeeTaskAttachment.Id;
            editStackLayout.HorizontalOptions = LayoutOptions.EndAndExpand;
            Image editImage = new Image()
            {
                IsVisible = employeeTaskAttachment.EmployeeId == App.Employee.EmployeeId,
                Source = "ic_edit.png",
                StyleId = employeeTaskAttachment.Id,
                Aspect = Aspect.AspectFit,
                HeightRequest = 18,
                WidthRequest = 18,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(10, 0, 0, 0)
            };
            editStackLayout.Children.Add(editImage);
            return editStackLayout;
        }
        /// <summary>
        /// Builds one comment row: avatar in column 0, name, text, attachment and edited marker in
        /// column 2, time and edit icon in column 3, and a separator in row 1.
        /// </summary>
        private Grid GetCommentLayout(EmployeeTaskAttachment employeeTaskAttachment, bool isLast)
        {
            Grid grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Padding = new Thickness(0,15,0,0)
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Column 0 is fixed at 36 to match the avatar; columns 1 to 3 share the rest in the
            // ratio 3:55:40. Example: a 232 wide grid leaves 196, split 6, 110 and 80.
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(36) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(55, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(40, GridUnitType.Star) });

            string wsdlUrl = Core.Properties.GetApplicationProperty("WSDLURL", true)?.ToString();
            string employeeService = "WebShopImageService.svc/Employee/";
            string webshopId = Core.Properties.GetApplicationProperty("WEBSHOPID", true)?.ToString() + "/";
            var serviceurl = wsdlUrl + employeeService + webshopId + employeeTaskAttachment.EmployeeId;
            // Starts empty so that a comment without an EmployeeId falls through to the initials
            // avatar.
            byte[] imageData = new byte[] { };

            if (employeeTaskAttachment.EmployeeId != null)
            {
                imageData = ImageUtils.GetByteFromUri(serviceurl);
            }

            // An empty byte array, whether no id or nothing downloaded, selects the initials view
            // instead of the photo.
            if (imageData.Length != 0)
            {
                var img = GetCircleImage(imageData);
                grid.Children.Add(img, 0, 0);
            }
            else
            {
                var initialView = GetNameInitialView(employeeTaskAttachment);
                grid.Children.Add(initialView, 0, 0);
            }


            StackLayout stackNameCommentList = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 2
            };

            // Only an exactly empty FullName is replaced by the unknown-user text here.
            LabelExt lblname = new LabelExt
            {
                CustomFont = Fonts.RobotoRegular.ToString(),
                FontFamily = Fonts.RobotoRegular.ToString(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(LabelExt)),
                Text = employeeTaskAttachment.FullName == string.Empty ? AppResource.UnknownUser : employeeTaskAttachment.FullName,
                TextColor = Color.FromHex("#2e2e30"),
                Margin = new Thickness(0,0,0,7)
            };
            stackNameCommentList.Children.Add(lblname);

            LabelExt lblComment = new LabelExt
            {
                CustomFont = Fonts.RobotoLight.ToString(),
                FontFamily = Fonts.RobotoLight.ToString(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(LabelExt)),
                Text = employeeTaskAttachment.Comment.Trim(),
                TextColor = Color.FromHex("#2e2e30")
            };
            stackNameCommentList.Children.Add(lblComment);
            stackNameCommentList.Children.Add(GetAttachmentLayout(employeeTaskAttachment));
            LabelExt lblCommentEdited = new LabelExt
            {
                CustomFont = Fonts.MontserratRegular.ToString(),
                FontFamily = Fonts.MontserratRegular.ToString(),
                FontSize = 12,
                Text = AppResource.Edited,
                Margin = new Thickness(0, 5, 0, 0),
                IsVisible = employeeTaskAttachment.IsCommentEdited,
                TextColor = Color.FromHex("#b2b2b2")
            };
            stackNameCommentList.Children.Add(lblCommentEdited);

            grid.Children.Add(stackNameCommentList, 2, 0);
            StackLayout timeEditList = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            // The StyleId starts at state 0, matching the short CommentDisplayTime it shows, and
            // is the format Time_Tapped reads.
            LabelExt lblTime = new LabelExt
            {
                CustomFont = Fonts.RobotoRegular.ToString(),
                FontFamily = Fonts.RobotoRegular.ToString(),
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.End,
                Text = employeeTaskAttachment.CommentDisplayTime,
                TextColor = Color.FromHex("#b2b2b2"),
                VerticalTextAlignment = TextAlignment.Center,
                StyleId = employeeTaskAttachment.Id + "|0"
            };
            timeEditList.Children.Add(lblTime);

            //Edit icon
            var editImage = GetEditImage(employeeTaskAttachment);
            timeEditList.Children.Add(editImage);
            TapGestureRecognizer tgrEditImage = new TapGestureRecognizer();
            tgrEditImage.Tapped += EditComment_Tapped;
            editImage.GestureRecognizers.Add(tgrEditImage);

            TapGestureRecognizer tgr2 = new TapGestureRecognizer();
            tgr2.Tapped += Time_Tapped;
            lblTime.GestureRecognizers.Add(tgr2);

            grid.Children.Add(timeEditList, 3, 0);
            // One-unit-high line that separates comments; it is transparent for the last comment,
            // so no line follows it.
            StackLayout sl = new StackLayout { HeightRequest = 1,
                BackgroundColor = isLast ? Color.Transparent : Color.FromHex("#DEDEDE"),
                Margin = new Thickness(0, 15, 0, 0)
            };
            grid.Children.Add(sl, 2, 1);
            // The separator starts in the body column and spans to the right, so it does not run
            // under the avatar.
            Grid.SetColumnSpan(sl, 3);
            return grid;
        }
    }
}
