/*
 * Lets the user enter a web shop URL, ID and password, and either store them with Save or test
 * them with Connect. Connect points the shared ServiceManager at the entered URL and checks the
 * service. If the service answers, it may refresh the setting PIN, checks the TaskFlow version and
 * logs out any current employee. It then resets login state, stores the new values and makes a
 * login page the app's main page. When no URL is known, the page asks for storage permission and
 * offers to load the values from a config file. After a successful connect, it writes that file
 * instead.
 */
using Newtonsoft.Json;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.DataAccess;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Configuration;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.GetCurrentWsdlVersion;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Settings;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
	public partial class PreferencesPage : ContentPage
	{
		/// <summary>
		/// These three properties hold the values shown in the entries. OnAppearing copies them
		/// back into the entries, and LoadConfigFromFile overwrites them when the user accepts a
		/// file's values.
		/// </summary>
		public string WebShopId { get; set; }
		public string WebShopUrl { get; set; }
		public string WebPassword { get; set; }
		private IAnalyticsService _analytics;
		/// <summary>
		/// When true, OnAppearing hides the Save button.
		/// </summary>
		private bool _isFromSetting;
		/// <summary>
		/// Cleared by the first barcode tap and set again on each OnAppearing, so at most one scan
		/// page is pushed per appearance of this page.
		/// </summary>
		private bool _flagGesture = true;
		/// <summary>
		/// Only ever set to true, by CheckStoragePermission or AskPermission. Connect uses it to
		/// choose between asking for permission and writing the config file directly.
		/// </summary>
		private bool _isStoragePermissionGiven = false;
		/// <summary>
		/// Keeps the load-config prompt to one showing per page instance.
		/// </summary>
		private bool _isDialogShown = false;
		public PreferencesPage(string webShopUrl, string webShopId, string webPassword, bool isFromSetting)
		{
			InitializeComponent();

			_analytics = DependencyService.Get<IAnalyticsService>();
			_isFromSetting = isFromSetting;

			WebShopUrl = webShopUrl;
			WebShopId = webShopId;
			WebPassword = webPassword;

			EntryWebShopId.Text = webShopId;
			EntryWebShopUrl.Text = webShopUrl;
			EntryWebPassword.Text = webPassword;
						
			// Event handler for barcode image tap
			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += TgrBarcode_Tapped;
			ImageBarcode.GestureRecognizers.Add(tapGestureRecognizer);

			ImageBarcode.Source = "btn_qr_code.png";
		}

		protected async override void OnAppearing()
		{
			_flagGesture = true;
			base.OnAppearing();

			_analytics.Track(EnumAnalytics.PreferencePage);
			if (App.EventLogManager.IsStartTracingEvents) App.EventLogManager.AddLog(TracingEvent.SCREEN_OPEN, "PreferencesPage");
			// Text typed but not held in the three properties is replaced each time the page
			// reappears, for example after returning from the scan page.
			EntryWebShopId.Text = WebShopId;
			EntryWebShopUrl.Text = WebShopUrl;
			EntryWebPassword.Text = WebPassword;
			buttonSave.IsVisible = !_isFromSetting;

			// The permission check, and with it the offer to load a config file, runs only while
			// no URL is known.
			if (string.IsNullOrEmpty(WebShopUrl))
			{
				await CheckStoragePermission();
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			if (App.EventLogManager.IsStartTracingEvents) App.EventLogManager.AddLog(TracingEvent.SCREEN_CLOSE, "PreferencesPage");
		}

		/// <summary>
		/// This is a blocking GET against ServiceManager's current BaseUrl, so Connect runs it
		/// through Task.Run after switching BaseUrl to the entered URL.
		/// </summary>
		private static GetCurrentWsdlVersionResponse ValidateService()
		{
			return ServiceManager.GetInstance().HttpRequest<GetCurrentWsdlVersionResponse>(
						SoapMethod.GetCurrentWsdlVerion,
						null,
						HttpMethod.GET,
						null);
		}

		/// <summary>
		/// This call is also blocking and uses the current BaseUrl. Connect calls it only after
		/// ValidateService has succeeded.
		/// </summary>
		private static GetApplicationConfigurationsResponse GetConfiguration()
		{
			return ServiceManager.GetInstance().HttpRequest<GetApplicationConfigurationsResponse>(
						SoapMethod.GetConfigurations,
						null,
						HttpMethod.GET,
						null);
		}

		private void TgrBarcode_Tapped(object sender, EventArgs e)
		{
			if (_flagGesture)
			{
				_flagGesture = false;
				Navigation.PushAsync(new QRScanPage());
			}
		}

		/// <summary>
		/// Save stores the entries without contacting the service and sets IS_SAVED to true, while
		/// a successful Connect sets IS_SAVED to false.
		/// </summary>
		private void ButtonSave_OnClickedAsync(object sender, EventArgs e)
		{
			if(ValidateData())
			{
				Core.Properties.SetApplicationProperty("WEBSHOPURL", EntryWebShopUrl.Text, true);
				Core.Properties.SetApplicationProperty("WEBSHOPID", EntryWebShopId.Text, true);
				Core.Properties.SetApplicationProperty("WEBPASSWORD", EntryWebPassword.Text, true);
				Core.Properties.SetApplicationProperty(Constant.IS_SAVED, true, false);
				Core.Common.ShowToast(AppResource.ConfigurationSaved);
			}
		}

		private async void ButtonConnect_OnClickedAsync(object sender, EventArgs e)
		{
			if (ValidateData())
			{
				if (!Core.Common.IsNetworkAvailable())
				{
					Core.Common.ShowToast(AppResource.NoInternet);
				}
				else
				{
					Core.Common.DisplayLoader(true);
					// The old URL is captured before the switch so that RollBack can restore it.
					// Both requests below go to the new URL.
					string oldBaseUrl = ServiceManager.GetInstance().BaseUrl;
					ServiceManager.GetInstance().BaseUrl = EntryWebShopUrl.Text;
					// These values are read before the new ones are written. Convert.ToString
					// turns a missing value into an empty string, which RollBack treats as no
					// earlier ID.
					string oldWebShopId = Convert.ToString(Core.Properties.GetApplicationProperty("WEBSHOPID", true));
					string oldPassword = Convert.ToString(Core.Properties.GetApplicationProperty("WEBPASSWORD", true));
					// The service goes back to the URL it used before the request, and the stored ID
					// and password to the values read before it. A rollback of these only happens
					// when an earlier ID existed, so on a first setup the rejected values stay
					// stored.
					void RollBack()
					{
						ServiceManager.GetInstance().BaseUrl = oldBaseUrl;
						if (oldWebShopId != string.Empty)
						{
							Core.Properties.SetApplicationProperty("WEBSHOPID", oldWebShopId, true);
							Core.Properties.SetApplicationProperty("WEBPASSWORD", oldPassword, true);
						}
					}
					// The new ID and password are stored before any request. Each failure path
					// below, including the catch, calls RollBack.
					Core.Properties.SetApplicationProperty("WEBSHOPID", EntryWebShopId.Text, true);
					Core.Properties.SetApplicationProperty("WEBPASSWORD", EntryWebPassword.Text, true);
					try
					{
						var response = await Task.Run(() => ValidateService());
						if (response == null || !response.Success)
						{
							RollBack();
							Core.Common.DisplayLoader(false);
							Core.Common.ShowToast(response != null ? response.Message : AppResource.ServiceIsNotAvailable);
						}
						else
						{
							// The server's PIN is fetched only when the user has not changed it or
							// no PIN is stored. For example, a true flag with a stored PIN of
							// "1234" skips the configuration request.
							string settingPIN = Convert.ToString(Core.Properties.GetApplicationProperty("SETTINGPIN", true));
							bool isSettingChanged = Convert.ToBoolean(Core.Properties.GetApplicationProperty("ISSETTINGPINCHANGEDBYUSER", true));

							if (!isSettingChanged || string.IsNullOrEmpty(settingPIN))
							{
								var responseConfiguration = await Task.Run(() => GetConfiguration());
								if (responseConfiguration == null || !responseConfiguration.Success)
								{
									RollBack();
									Core.Common.DisplayLoader(false);
									Core.Common.ShowToast(responseConfiguration != null ? responseConfiguration.Message : AppResource.ServiceIsNotAvailable);
									return;
								}
								else
								{
									// Only the first configuration's PIN is used. An empty list
									// leaves the stored PIN as it was.
									if(responseConfiguration.ApplicationConfigurations.Any())
									{
										Core.Properties.SetApplicationProperty("SETTINGPIN", responseConfiguration.ApplicationConfigurations.First().Config.SettingAuthPin, true);
									}
								}
							}

							// The service version and crash parameters are recorded before the
							// version check, so they remain even when that check rolls back.
							Core.Properties.SetApplicationProperty("SERVICEVERSION", response.Result.ServiceVersion, true);
							_analytics.AddCustomCrashParameter(response.Result.WSDLUrl, response.Result.ServiceVersion, response.Result.TaskFlowVersion, EntryWebShopId.Text);

							if(response.Result.TaskFlowVersion != null && !response.Result.TaskFlowVersion.Equals("1.6.0.0"))
							{
								RollBack();
								Core.Common.ShowToast(AppResource.APIDoesNotMatch, 3);
								Core.Common.DisplayLoader(false);
								return;
							}

							// The current employee is logged out on a background thread. The
							// session fields are then cleared so the login page starts without
							// them.
							if (App.Employee != null)
							{
								await Task.Run(() => Logout());

								App.Employee = null;
								App.EntityId = null;
								App.NotificationType = null;
								App.SubNotificationType = null;
							}

							Core.Properties.SetApplicationProperty("HOMEPAGE", HomePage.TASKS.ToString(), false);
							Core.Properties.SetApplicationProperty("ShowBooking", false, false);

							// The stored user name and password are cleared, so the user must log
							// in again against the new shop.
							Core.Properties.SetApplicationProperty("USERNAME", string.Empty, true);
							Core.Properties.SetApplicationProperty("PASSWORD", string.Empty, true);

							Core.Properties.SetApplicationProperty("WEBSHOPURL", EntryWebShopUrl.Text, true);
							Core.Properties.SetApplicationProperty("WEBSHOPID", EntryWebShopId.Text, true);
							Core.Properties.SetApplicationProperty("WEBPASSWORD", EntryWebPassword.Text, true);
							Core.Properties.SetApplicationProperty("WSDLURL", response.Result.WSDLUrl, true);
							NavigationPage.SetHasNavigationBar(new LoginPage(AppResource.ConnectionSuccessful), false);
							Core.Properties.SetApplicationProperty(Constant.IS_SAVED, false, false);

							Core.Properties.SetApplicationProperty("Infrastructures", null, false);
							// Passing false means a grant here writes the config file instead of
							// loading one.
							if (!_isStoragePermissionGiven)
							{
								await CheckStoragePermission(false);
							}
							else
							{
								ConfigurationManager.CreateOrUpdateConfigFile();
							}

							LoginPage loginPage = new LoginPage(AppResource.ConnectionSuccessful);
							NavigationPage.SetHasNavigationBar(loginPage, false);
							// The login page becomes the root of a new NavigationPage, which
							// replaces this page and its navigation stack.
							Application.Current.MainPage = new NavigationPage(loginPage);
						}
					}
					catch (Exception ex)
					{
						// The service URL, the shop ID and the password are restored when an
						// exception is thrown.
						RollBack();
						Logger.Log("Error in ValidateService : ", ex);
						Core.Common.DisplayLoader(false);
						Core.Common.ShowToast(AppResource.ServiceIsNotAvailable);
					}
				}
			}
		}

		/// <summary>
		/// Sends the employee ID and device token by PUT. The response is not inspected, so a
		/// failed logout does not stop Connect.
		/// </summary>
		private void Logout()
		{
			EmployeeLogoutRequest request = new EmployeeLogoutRequest()
			{
				EmployeeId = App.Employee?.EmployeeId,
				DeviceToken = App.DeviceToken
			};

			CommonResponse response = ServiceManager.GetInstance().HttpRequest<CommonResponse>(
						SoapMethod.EmployeeLogout,
						request,
						HttpMethod.PUT,
						null);
		}

		/// <summary>
		/// Only the URL and ID are required, and whitespace-only text counts as missing. The
		/// password may be empty. The first missing field shows its toast and returns false.
		/// </summary>
		private bool ValidateData()
		{
			if(string.IsNullOrWhiteSpace(EntryWebShopUrl.Text))
			{
				Core.Common.ShowToast(AppResource.PleaseEnterWebshopurl);
				return false;
			}
			if(string.IsNullOrWhiteSpace(EntryWebShopId.Text))
			{
				Core.Common.ShowToast(AppResource.PleaseEnterWebshopid);
				return false;
			}
			return true;
		}


		/// <summary>
		/// When permission is not granted, this may show a rationale alert before requesting it.
		/// When it is granted, it loads the config or writes it, depending on isLoadConfig.
		/// Exceptions are written to the console and not rethrown, so they never reach Connect.
		/// </summary>
		private async Task CheckStoragePermission(bool isLoadConfig = true)
		{			

			try
			{
				var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
				if (status != PermissionStatus.Granted)
				{
					if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
					{
						await DisplayAlert(AppResource.LoadConfig, AppResource.LoadConfigMsg, AppResource.Ok);
					}
					await AskPermission(isLoadConfig);
				}
				else
				{
					_isStoragePermissionGiven = true;
					if (isLoadConfig)
					{
						LoadConfigFromFile();
					}
					else
					{
						ConfigurationManager.CreateOrUpdateConfigFile();
					}
				}
			}
			catch (Exception ex)
			{
				System.Console.WriteLine(ex);
			}
		}

		private async Task AskPermission(bool isLoadConfig)
		{
			// A denial leaves the flag as it was. Only a Storage entry with Granted sets it.
			var result = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Storage });
			// Compare the status with the acquired permissions results
			foreach (var item in result)
			{
				if (item.Key == Permission.Storage && item.Value == PermissionStatus.Granted)
				{
					_isStoragePermissionGiven = true;
				}
			}
			if(_isStoragePermissionGiven)
			{
				if (isLoadConfig)
				{
					LoadConfigFromFile();
				}
				else
				{
					ConfigurationManager.CreateOrUpdateConfigFile();
				}
			}
		}

		


		/// <summary>
		/// A null config does nothing. The prompt is posted to the main thread. Accepting copies
		/// the file's values into the properties and the entries, so the next OnAppearing keeps
		/// them.
		/// </summary>
		private void LoadConfigFromFile()
		{
			ConfigModel config = ConfigurationManager.LoadConfig();
			if (config != null && !_isDialogShown)
			{
				_isDialogShown = true;
				Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
				{
					bool status = await DisplayAlert(AppResource.LoadConfig, AppResource.LoadConfigMsg, AppResource.Ok, AppResource.Cancel);
					if(status)
					{
						WebShopUrl = config.ConfigURL;
						WebShopId = config.WebshopId;
						WebPassword = config.WebshopPwd;

						EntryWebShopId.Text = WebShopId;
						EntryWebShopUrl.Text = WebShopUrl;
						EntryWebPassword.Text = WebPassword;
					}

				});
			}			
		}


	}
}
