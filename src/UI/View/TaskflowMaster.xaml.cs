/*
 * Hosts the app's side menu and swaps the Detail page according to what the user taps, the
 * settings, and any notification the app was opened from. The constructor reads the App
 * notification fields to pick the first page and subscribes to side-menu taps. OnItemSelected is
 * the main router; it uses _currentPageType to skip re-opening the page already shown. OnAppearing
 * and OnDisappearing add and remove the MessagingCenter handlers that rebuild the home or settings
 * page, and server calls for notification preferences and logout run on a background thread.
 */
using System;
using System.Threading.Tasks;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Settings;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;
using Xamarin.Forms;
using HttpMethod = BELLERA.BRIRITRO.TaskFlow.Core.HttpMethod;
using Rg.Plugins.Popup.Services;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class TaskflowMaster : MasterDetailPage
	{
		IAnalyticsService _analytics;
		IRemoteConfigurationService _remoteConfigurationService;
		/// <summary>
		/// Loads notifications in the constructor; it is not used elsewhere in this class.
		/// </summary>
		private PullNotificationManager _pullNotificationManager;
        /// <summary>
        /// Type of the page last routed to, compared against a tapped menu item's TargetType so
        /// that tapping the page already open does nothing.
        /// </summary>
        private Type _currentPageType;
        public TaskflowMaster ()
		{
			InitializeComponent ();
            _pullNotificationManager = new PullNotificationManager();
            _analytics = DependencyService.Get<IAnalyticsService>();
			_remoteConfigurationService= DependencyService.Get<IRemoteConfigurationService>();
			// The returned value is not awaited here, unlike the help-menu branch, so construction
			// does not wait for the remote configuration to arrive.
			_remoteConfigurationService.FetchAndActivate();
			_pullNotificationManager.GetNotifications(false);
			// On first run the flag is cleared before the help page is pushed, so the tour appears
			// only once; it is pushed onto the Detail page defined in XAML.
			if (Convert.ToBoolean(Core.Properties.GetApplicationProperty("ISFIRSTTIME", false)))
			{
				Core.Properties.SetApplicationProperty("ISFIRSTTIME", false);
				var helpPage = new HelpPage();
				Xamarin.Forms.NavigationPage.SetHasNavigationBar(helpPage, false);
				Detail.Navigation.PushAsync(helpPage);
			}
			else if (App.NotificationType == null)
			{
				App.EntityId = null;
				Detail = new NavigationPage(Common.GetDefaultHomePage()) { Style = Common.GetNavigationBarStyle() };
			}
			else if (App.NotificationType.Equals("0") || App.NotificationType.Equals("1"))
			{
				// If SubNotificationType is null, Convert.ToInt16 returns 0, so the null case
				// falls through to the list page.
				if (Convert.ToInt16(App.SubNotificationType) == (int)EnumNotificationType.ENTITYDELETED)//Deleted Entity , id=2
				{
					ShowDeleteAlert((int)EBookingorTasks.ISTASK);
					Detail = new NavigationPage(Common.GetDefaultHomePage()) { Style = Common.GetNavigationBarStyle() };
				}
				else
				{
					Detail = new NavigationPage(new TaskListPage()) { Style = Common.GetNavigationBarStyle() };
					App.NotificationDb.UpdateIsRead(App.NotificationId);
				}
			}
			else if (App.NotificationType.Equals("2") || App.NotificationType.Equals("3"))
			{
                if (Convert.ToInt16(App.SubNotificationType) == 4)//Deleted booking, id=4
                {
                    ShowDeleteAlert((int)EBookingorTasks.ISBOOKING);
                    Detail = new NavigationPage(Common.GetDefaultHomePage()) { Style = Common.GetNavigationBarStyle() };
                }
				else
				{
					// Both branches of the booking case mark the notification read, but the
					// booking list is opened only when the ShowBooking property is true.
					if (Convert.ToBoolean(Core.Properties.GetApplicationProperty("ShowBooking", false)))
						Detail = new NavigationPage(new BookingListPage()) { Style = Common.GetNavigationBarStyle() };
					App.NotificationDb.UpdateIsRead(App.NotificationId);
				}
			}
            // Records the type of the Detail object itself, which is the NavigationPage wrapper
            // when one was set above.
            _currentPageType = Detail.GetType();
            MasterPageSideMenu.ListSideMenu.ItemTapped += OnItemSelected;
            // The tracing warning is shown once per session, guarded by App.IsTracingDialogShown.
            if (App.EventLogManager.IsStartTracingEvents && !App.IsTracingDialogShown)
                ShowTracingWarningDialog();
        }

        internal async void DisplayHelpPage()
        {
            // The tour is pushed over the current page, which stays the current page.
            Page helpPage = new HelpPage();
            NavigationPage.SetHasNavigationBar(helpPage, false);
            await Detail.Navigation.PushAsync(helpPage);
        }
        internal async void DisplaySettinsPage()
        {
            Page page = new SettingsPage();

            // Preferences are fetched before the page is built, so SettingsPage can read the
            // application properties they set.
            await Task.Run(() => GetNotificationPreferences());
            Detail = new NavigationPage(new SettingsPage()) { Style = Common.GetNavigationBarStyle() };
            _currentPageType = page.GetType();
        }
         internal void ChangePage(Page changePage)
        {
            _currentPageType = changePage.GetType();
            Detail = new NavigationPage(changePage) { Style = Common.GetNavigationBarStyle() };
            // A settings change can change which menu items apply, so the side menu is rebuilt.
            if(changePage is SettingsPage)
            {
                RefreshSideMenu();
            }
        }
		protected override void OnAppearing()
		{
			base.OnAppearing();
			_currentPageType = Detail.GetType();
            // After a task is created elsewhere, the app returns here and reopens the task list;
            // resetting the flag stops this from repeating on the next appearance.
            if (App.IsTaskCreated)
            {
                Common.DisplayLoader(true);
                Detail = new NavigationPage(new TaskListPage()) { Style = Common.GetNavigationBarStyle() };
                App.IsTaskCreated = false;
            }
            // Each subscription is removed in OnDisappearing, so at most one handler per message
            // is registered while the page is visible.
            MessagingCenter.Subscribe<ChangePasswordViewModel, bool>(this, "ChangePassword", SwitchToHome);
            MessagingCenter.Subscribe<SettingsPageViewModel, bool>(this, "RefreshPage", RefreshSettingPage);
        }
        
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<ChangePasswordViewModel, bool>(this, "ChangePassword");
            MessagingCenter.Unsubscribe<SettingsPageViewModel, bool>(this, "RefreshPage");
        }
        private void RefreshSettingPage(SettingsPageViewModel model, bool isRefresh)
        {
            Detail = new NavigationPage(new SettingsPage()) { Style = Common.GetNavigationBarStyle() };
            RefreshSideMenu();
        }
        private void RefreshSideMenu()
        {
            MasterPageSideMenu.RefreshMenu();
            Common.DisplayLoader(false);
        }
        
        private void SwitchToHome(ChangePasswordViewModel model, bool isChanged)
		{
			MasterPageItem menu;

			// The home page follows HOMESCREEN, but only if the matching feature flag is on. For
			// example, with HOMESCREEN mapping to BOOKINGS and ShowBooking false, the task page is
			// used.
			if (Convert.ToBoolean(Core.Properties.GetApplicationProperty("ShowBooking", false)) && MasterPageSideMenu.GetDefaultHomePage(Convert.ToString(Core.Properties.GetApplicationProperty("HOMESCREEN", false))) == HomePage.BOOKINGS)
			{
				menu = MasterPageSideMenu.GetBookingMenuItem();
			}
			else if (Convert.ToBoolean(Core.Properties.GetApplicationProperty("SHOW_ACTIVITIES", false)) && MasterPageSideMenu.GetDefaultHomePage(Convert.ToString(Core.Properties.GetApplicationProperty("HOMESCREEN", false))) == HomePage.ACTIVITIES)
			{
				menu = MasterPageSideMenu.GetActivityMenuItem();
			}
			else
			{
				menu = MasterPageSideMenu.GetTaskMenuItem();
			}
            _currentPageType = menu.TargetType;
            // Activator.CreateInstance needs TargetType to have a public parameterless
            // constructor.
            Detail = new NavigationPage((Page)Activator.CreateInstance(menu.TargetType)) { Style = Common.GetNavigationBarStyle() };
            
		}

		private async void OnItemSelected(object sender, ItemTappedEventArgs e)
		{
			// Closes the side menu before any routing, including the early returns.
			IsPresented = false;
			MasterPageItem item = e.Item as MasterPageItem;

			if (item != null)
			{
                if (_currentPageType == item.TargetType)
                    return;
                if (item.AutomationID == "LblLogout")
				{
					// Logout needs confirmation; answering No leaves everything unchanged.
					bool logoutDialog = await DisplayAlert(AppResource.LogoutCaps, AppResource.LogoutMsg, AppResource.Yes, AppResource.No);
					if (!logoutDialog)
					{
						return;
					}
					// The server logout runs on a background thread and finishes before local
					// session state is cleared.
					await Task.Run(() => Logout());

					var page = new LoginPage("");
					NavigationPage.SetHasNavigationBar(page, false);
					Core.Properties.SetApplicationProperty("AutoLogin", false);
					Application.Current.MainPage = new NavigationPage(page);
					App.Employee = null;
					App.EntityId = null;
					App.NotificationType = null;
					App.SubNotificationType = null;
					_analytics.Track(EnumAnalytics.Logout);
					return;
				}
				// Help opens an external URL taken from remote configuration, after a fresh fetch,
				// instead of navigating inside the app.
				if (item.AutomationID == "LblHelp")
				{
					await _remoteConfigurationService.FetchAndActivate();
					_analytics.Track(EnumAnalytics.HelpPage);
					var helpUrl = _remoteConfigurationService.GetString("BRIRITRO_TASKFLOW_HELP");
					Device.OpenUri(new Uri(helpUrl));
					return;
				}
				if (item.TargetType == typeof(HelpPage))
				{
					var page = new HelpPage();
					NavigationPage.SetHasNavigationBar(page, false);
					// The early return leaves _currentPageType unchanged.
					await Detail.Navigation.PushAsync(page);
					// Pushed over the current page, which stays the current page.
					return;
				}
				else if (item.TargetType == typeof(AddNewTaskPage))
				{
					var page = new AddNewTaskPage();
					// Shown as a modal over everything; _currentPageType is still set to
					// AddNewTaskPage below.
					await Navigation.PushModalAsync(page);
				}
				else if (item.TargetType == typeof(SettingsPage))
				{
					// An empty PIN opens settings directly. Otherwise a PIN popup is shown, and
					// the return skips updating _currentPageType, since the settings page has not
					// been opened yet.
					string settingPIN = Convert.ToString(Core.Properties.GetApplicationProperty("SETTINGPIN", true));
					if (string.IsNullOrEmpty(settingPIN))
					{
						await Task.Run(() => GetNotificationPreferences());
						Detail = new NavigationPage(new SettingsPage()) { Style = Common.GetNavigationBarStyle() };
					}
					else
					{
                        await PopupNavigation.PushAsync(new EnterSettingPIN(), true);
                        return;
					}
				}
				else
				{
					Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType)) { Style = Common.GetNavigationBarStyle() };
				}
                _currentPageType = item.TargetType;
            }
		}

		/// <summary>
		/// Runs a blocking HTTP request, so callers wrap it in Task.Run; it does nothing without a
		/// network, and any exception is logged and swallowed.
		/// </summary>
		private void GetNotificationPreferences()
		{
			if (Common.IsNetworkAvailable())
			{
				try
				{
					var getNotificationSettingsResponse =
						ServiceManager.GetInstance().HttpRequest<NotificationStateResponse>(SoapMethod.GetNotificationSettings, null, HttpMethod.GET, App.Employee?.EmployeeId);
					if (getNotificationSettingsResponse != null)
					{
						var typesList = getNotificationSettingsResponse.NotificationTypes;
						Core.Properties.SetApplicationProperty("TaskNoti", typesList.Contains(NotificationType.Task));
						Core.Properties.SetApplicationProperty("TaskCommentNoti", typesList.Contains(NotificationType.TaskAttachment));

						// ShowBooking is only ever set to true here, never reset. For example, a
						// list containing only Reservation gives ShowBooking true, BookingNoti
						// true and BookingCommentNoti false.
						if (typesList.Contains(NotificationType.Reservation) || typesList.Contains(NotificationType.ReservationAttachment))
						{
							Core.Properties.SetApplicationProperty("ShowBooking", true);
						}
						Core.Properties.SetApplicationProperty("BookingNoti", typesList.Contains(NotificationType.Reservation));
						Core.Properties.SetApplicationProperty("BookingCommentNoti", typesList.Contains(NotificationType.ReservationAttachment));
					}

				}
				catch (Exception ex)
				{
					Logger.Log("Error in SetNotificationPreferencesAsync : ", ex);
				}

			}
		}

        private void ShowDeleteAlert(int type)
        {
			// Clears the notification state so the deleted entity is not looked up again.
			App.EntityId = null;
            App.NotificationType = null;
            App.SubNotificationType = null;
            if (type == (int)EBookingorTasks.ISTASK)
            {
                // Queued on the main thread rather than awaited, so the constructor goes on to set
                // Detail while the alert is pending.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => await DisplayAlert(AppResource.Error, AppResource.CouldNotOpenDeleted, null, AppResource.Ok));
            }

			else if (type == (int)EBookingorTasks.ISBOOKING)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => await DisplayAlert(AppResource.Error, AppResource.CouldNotOpenDeletedBooking, null, AppResource.Ok));
            }
            
        }

        private void Logout()
		{
			// Identifies both the employee and this device's token to the server; the response is
			// ignored.
			var employeeLogoutRequest = new EmployeeLogoutRequest()
			{
				EmployeeId = App.Employee?.EmployeeId,
				DeviceToken = App.DeviceToken
			};
			ServiceManager.GetInstance().HttpRequest<CommonResponse>(SoapMethod.EmployeeLogout, employeeLogoutRequest, HttpMethod.PUT, null);
		}

        private void ShowTracingWarningDialog()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                bool result = await DisplayAlert(AppResource.AppTracing, AppResource.TracingWarning, null, AppResource.Ok);
                // App.IsTracingDialogShown is set only when DisplayAlert returns false.
                if (result)
                    return;
                App.IsTracingDialogShown = true;
            });
        }

    }
}
