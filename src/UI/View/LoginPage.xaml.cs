using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Infrastructure;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Locations;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Settings;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Update;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;
using Color = Xamarin.Forms.Color;
using ContentPage = Xamarin.Forms.ContentPage;
using HttpMethod = BELLERA.BRIRITRO.TaskFlow.Core.HttpMethod;
using Language = BELLERA.BRIRITRO.TaskFlow.Core.Language;
using Logger = BELLERA.BRIRITRO.TaskFlow.Core.Logger;
using View = Xamarin.Forms.View;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class LoginPage : ContentPage
    {
        private readonly IAnalyticsService _analytics;
        private readonly TapGestureRecognizer _tapGestureRecognizer = new TapGestureRecognizer();

        private bool _flagGesture = true;
        private int _apiCallAttempt = 0;
        public LoginPage(string message = "")
        {
            InitializeComponent();
            Common.DisplayLoader(true);
            _analytics = DependencyService.Get<IAnalyticsService>();
            entryUser.Text = Convert.ToString(Properties.GetApplicationProperty("USERNAME", true));
            entryPassword.Text = Convert.ToString(Properties.GetApplicationProperty("PASSWORD", true));
            labelConfig.GestureRecognizers.Add(_tapGestureRecognizer);
           _tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
            MessageToShow = message;
            labelVersion.Text = AppResource.Version + " " + Common.GetVersionNumber() + " " + Constant.BUILD_NUMBER;

            imageMain.Source = "logo.png";

            var tgrRemember = new TapGestureRecognizer();
            tgrRemember.Tapped += TgrRemember_Tapped;
            stackRemember.GestureRecognizers.Add(tgrRemember);
            Common.DisplayLoader(false);
            entryUser.HorizontalTextAlignment = TextAlignment.Center;
            entryPassword.HorizontalTextAlignment = TextAlignment.Center;
        }

        public string MessageToShow { get; set; }
        protected override void OnAppearing()
        {
            CheckForUpdate();
            base.OnAppearing();
            _analytics.Track(EnumAnalytics.LoginPage);
            if (App.EventLogManager.IsStartTracingEvents) App.EventLogManager.AddLog(TracingEvent.SCREEN_OPEN, "LoginPage");
            _flagGesture = true;
            if (MessageToShow != string.Empty)
            {
                Common.ShowToast(MessageToShow, 2);
                MessageToShow = string.Empty;
            }
            ((NavigationPage)Application.Current.MainPage).BarTextColor= Color.Black;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (App.EventLogManager.IsStartTracingEvents) App.EventLogManager.AddLog(TracingEvent.SCREEN_CLOSE, "LoginPage");
        }

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(() => {
                Process.KillProcess(Process.MyPid());
            });
            return true;
        }

        private static bool ValidateService()
        {
            var response = ServiceManager.GetInstance().
                                HttpRequest<DataAccess.Model.GetCurrentWsdlVersion.GetCurrentWsdlVersionResponse>(SoapMethod.GetCurrentWsdlVerion,
                                                                  null, HttpMethod.GET);
            return response.Success;
        }
       
        private void TgrRemember_Tapped(object sender, EventArgs e)
        {
            if (stackRemember.StyleId == Number.One.GetDescription())
            {
                imageCheckBox.Source = "check_box_grey_off.png";
                stackRemember.StyleId = Number.Zero.GetDescription();
            }
            else
            {
                imageCheckBox.Source = "check_box_grey_on.png";
                stackRemember.StyleId = Number.One.GetDescription();
            }
        }

        private async void ConfigureDeviceSetting()
        {
            try
            {
                if (!Common.IsNetworkAvailable())
                {
                    Common.ShowToast(AppResource.NoInternet, 2);
                }
                else
                {
                    bool response = await Task.Run(() => ValidateService());

                    if (!response)
                    {
                        Common.ShowToast(AppResource.ServiceIsNotAvailable, 2);
                    }
                }
            }
            catch (Exception) {
                Common.ShowToast(AppResource.ServiceIsNotAvailable, 2);
                Common.DisplayLoader(false);
            }
        }

        private async void ButtonLoginOnClicked(object sender, EventArgs eventArgs)
        {
            if (ValidateData())
            {
                if (!Common.IsNetworkAvailable())
                {
                    Common.ShowToast(AppResource.NoInternet, 2);
                }
                else
                {
                    LoginUserResponse response = null;
                    try
                    {
                        Common.DisplayLoader(true);
                        response = await Task.Run(() => ValidateUser());
                        if (response != null && response.Result.HasSucceeded && !response.Result.Employee.IsBlocked)
                        {
                            App.Employee = response.Result.Employee;
                            await Task.Run(() => SetUserType(response.Result.EmployeeId));
                            await Task.Run(() => SaveUserDetails());
                            await Task.Run(() => GetNotificationPreferences());
                            await Task.Run(() => UpdatePlaceList());
                            await Task.Run(() => UpdateLocationList());

                            if (stackRemember.StyleId == "1")
                            {
                                Properties.SetApplicationProperty("USERNAME", entryUser.Text, true);
                                Properties.SetApplicationProperty("PASSWORD", entryPassword.Text, true);

                                if (Properties.KeyExistInApplicationProperty("EmployeeId"))
                                {
                                    var oldEmpId = Properties.GetApplicationProperty("EmployeeId");
                                    if (!oldEmpId.Equals(response.Result.EmployeeId))
                                    {
                                        Properties.SetApplicationProperty("HasNotification", false);
                                    }
                                }
                                Properties.SetApplicationProperty("EmployeeId", response.Result.EmployeeId);
                            }
                            else
                            {
                                Properties.SetApplicationProperty("USERNAME", entryUser.Text, true);
                                Properties.SetApplicationProperty("PASSWORD", entryPassword.Text, true);
                            }
                            Properties.SetApplicationProperty("AutoLogin", true);
                            Properties.SetApplicationProperty("WSDLURL", response.Result.WSDLUrl, true);
                            Properties.SetApplicationProperty("SetDate", DateTime.Now.Date);

                            _analytics.AddCustomCrashParameter(response.Result.WSDLUrl, null, null, null, entryUser.Text, response.Result.Employee.FullName);
                            _analytics.Track(EnumAnalytics.WSDLUrl, response.Result.WSDLUrl);
                            _analytics.Track(EnumAnalytics.WebshopId, Properties.GetApplicationProperty("WEBSHOPID", true).ToString());
                            _analytics.Track(EnumAnalytics.EmployeeName, response.Result.Employee.FullName);
                            LoginUserResponse loginData = response;
                            loginData.Result.WSDLUrl = null;
                            loginData.Result.Employee.Email = null;
                            Properties.SetApplicationProperty("LoginData", JsonConvert.SerializeObject(loginData), true);

                            if (!Convert.ToBoolean(Properties.GetApplicationProperty("ISFIRSTTIME")))
                            {
                                if (!string.IsNullOrEmpty(response.Result.Employee.FullName))
                                {
                                    Common.ShowToast(AppResource.WelcomeBack + " " + response.Result.Employee.FullName, 2);
                                }
                            }
                            Thread.Sleep(2000);
                            _analytics.Track(EnumAnalytics.LoginPage, "Login");
                            Logger.Log("Logged In", null);
                            Console.WriteLine("Logged In");
                            Common.DisplayLoader(false);
                            Application.Current.MainPage = new TaskflowMaster();
                        }
                        else
                        {
                            Common.DisplayLoader(false);
                            Common.ShowToast(response != null ? AppResource.InvalidCredential : AppResource.ServiceIsNotAvailable, 2);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log("Error in ValidateService : ", ex);
                        Common.DisplayLoader(false);
                        Common.ShowToast(AppResource.ServiceIsNotAvailable, 2);
                    }
                }
            }
        }

        private void GetNotificationPreferences()
        {
            if (Common.IsNetworkAvailable())
            {
                try
                {
                    var response = ServiceManager.GetInstance().
                        HttpRequest<NotificationStateResponse>(SoapMethod.GetNotificationSettings, null, HttpMethod.GET,
                            App.Employee?.EmployeeId);
                    if (response != null)
                    {
                        List<NotificationType> notificationTypes = response.NotificationTypes;
                        if (notificationTypes != null && notificationTypes.Count > 0)
                        {
                            Properties.SetApplicationProperty("TaskNoti", notificationTypes.Contains(NotificationType.Task));
                            Properties.SetApplicationProperty("TaskCommentNoti", notificationTypes.Contains(NotificationType.TaskAttachment));
                            if (notificationTypes.Contains(NotificationType.Reservation) ||
                                notificationTypes.Contains(NotificationType.ReservationAttachment))
                            {
                                Properties.SetApplicationProperty("ShowBooking", true);
                            }

                            Properties.SetApplicationProperty("BookingNoti", notificationTypes.Contains(NotificationType.Reservation));
                            Properties.SetApplicationProperty("BookingCommentNoti", notificationTypes.Contains(NotificationType.ReservationAttachment));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log("Error in SetNotificationPreferencesAsync : ", ex);
                }
            }
        }

        private async Task UpdatePlaceList()
        {
            Common.DisplayLoader(true);
            try
            {
                var infrastructures = Properties.GetApplicationProperty("Infrastructures");
                if (infrastructures == null)
                {
                    var response = await Task.Run(() => ServiceManager.GetInstance()
                        .HttpRequest<InfrastructureListResponse>(SoapMethod.GetInfrastructureList));

                    var newInfraList = new List<InfrastructureDetails>();
                    var oldInfraList =
                        JsonConvert.DeserializeObject<List<InfrastructureDetails>>(
                            Convert.ToString(Properties.GetApplicationProperty("Infrastructures")));

                    await Task.Run(() =>
                    {
                        if (oldInfraList == null)
                        {
                            newInfraList = response.Infrastructures.ToList();
                            foreach (InfrastructureDetails infra1 in newInfraList)
                            {
                                infra1.IsShow = true;
                            }
                        }
                        else
                        {
                            foreach (InfrastructureDetails infra1 in oldInfraList)
                            {
                                infra1.IsShow = oldInfraList == null || oldInfraList.All(p => p.Id != infra1.Id) || oldInfraList.Single(p => p.Id == infra1.Id).IsShow;
                                newInfraList.Add(infra1);
                            }
                        }
                        if (newInfraList.Any())
                        {
                            Properties.SetApplicationProperty("Infrastructures", JsonConvert.SerializeObject(newInfraList));
                        }

                        var places = new List<Place>();
                        var oldPlaces = JsonConvert.DeserializeObject<List<Place>>(Convert.ToString(Properties.GetApplicationProperty("Places")));
                        foreach (InfrastructureDetails infra in response.Infrastructures.OrderBy(i => i.Name).ToList())
                        {
                            foreach (Place place in infra.Places)
                            {
                                place.InfraId = infra.Id;
                                place.InfraName = infra.Description;
                                place.IsShow = oldPlaces == null || oldPlaces.All(p => p.Id != place.Id) ||
                                               oldPlaces.Single(p => p.Id == place.Id).IsShow;
                                places.Add(place);
                            }
                        }

                        if (places.Any())
                        {
                            Properties.SetApplicationProperty("Places", JsonConvert.SerializeObject(places));
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Error in SwitchShowBooking_OnPropertyChanged : ", ex);
            }

            Logger.Log("Places synced : ");
            Console.WriteLine("Places synced : ");
            Common.DisplayLoader(false);
        }

        private async void UpdateLocationList()
        {
            Common.DisplayLoader(true);
            await Task.Run(() =>
            {
                try
                {
                    var response = ServiceManager.GetInstance().HttpRequest<GetLocationsResponse>(SoapMethod.GetLocations);

                    if (response != null)
                    {
                        List<LocationDetails> newLocationList = response.Locations;
                        var oldLocationList = Properties.GetApplicationProperty("LOCATIONS");

                        if (oldLocationList != null)
                        {
                            var oldLocations =
                                JsonConvert.DeserializeObject<List<LocationDetails>>(Convert
                                    .ToString(oldLocationList));

                            foreach (var location in newLocationList)
                            {
                                var oldLocation = oldLocations.Find(p => p.Id == location.Id);
                                if (oldLocation != null)
                                    location.IsShow = oldLocation.IsShow;
                                else
                                    location.IsShow = true;
                            }
                        }
                        else
                        {
                            foreach (var location in newLocationList)
                            {
                                location.IsShow = true;
                            }
                        }
                        Properties.SetApplicationProperty("LOCATIONS", JsonConvert.SerializeObject(newLocationList));
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log("Error in SwitchShowBooking_OnPropertyChanged : ", ex);
                }
            });
            Common.DisplayLoader(false);
        }

        private LoginUserResponse ValidateUser()
        {
            var request = new LoginUserRequest()
            {
                UserName = entryUser.Text,
                Password = entryPassword.Text
            };
            var response =
                ServiceManager.GetInstance().HttpRequest<LoginUserResponse>(SoapMethod.LoginUser,
                    request, HttpMethod.POST);
            return response;
        }

        private void SetUserType(string empId)
        {
            SetWorkGroupData(true, empId);
            SetWorkGroupData(false, empId);
        }

        private void SetWorkGroupData(bool isForUnAssigned, string empId)
        {
            int userType = 1;
            List<WorkGroup> workGroupStored = new List<WorkGroup>();
            var storedData = JsonConvert.DeserializeObject<GetWorkGroupResponse>(isForUnAssigned ? Convert.ToString(Properties.GetApplicationProperty("WorkGroupsUnAssigned", true)) : Convert.ToString(Properties.GetApplicationProperty("WorkGroups", true)));
            var responseWorkType = ServiceManager.GetInstance().HttpRequest<GetWorkTypeResponse>(SoapMethod.GetWorkTypes, null, HttpMethod.GET);
            if (responseWorkType == null) return;
            var response = Common.GetWorkGroupResponse(responseWorkType);
            foreach (var responsible in response.WorkGroups.SelectMany(workGroup => workGroup.Responsibles))
            {
                if (responsible.EmployeeId.Equals(empId))
                {
                    userType = 0;
                    break;
                }
                userType = 1;
            }
            App.UserType = userType;
            if (storedData == null)
            {
                var workGroupList = response.WorkGroups;
                foreach (var workGroup in workGroupList)
                {
                    workGroup.IsShow = true;
                }
            }
            else
            {
                foreach (var workGroup in response.WorkGroups.ToList())
                {
                    if (storedData.WorkGroups.Any(i => i.Id == workGroup.Id))
                    {
                        workGroup.IsShow = storedData.WorkGroups.Single(p => p.Id == workGroup.Id).IsShow;
                    }
                    else
                    {
                        workGroup.IsShow = true;
                    }
                    workGroupStored.Add(workGroup);
                }
                response.WorkGroups = workGroupStored;
            }
            if (response.WorkGroups.Any())
            {
                Properties.SetApplicationProperty(isForUnAssigned ? "WorkGroupsUnAssigned" : "WorkGroups", JsonConvert.SerializeObject(response), true);
            }

            Properties.SetApplicationProperty("UserType", userType);
            _analytics.Track(EnumAnalytics.LoginPage, "User Type",
                         userType == 1 ? "Operator" : "Planner");
        }

        private void SaveUserDetails()
        {
            DeviceType deviceType = Device.RuntimePlatform.Equals("Android")
                ? DeviceType.Android
                : DeviceType.Ios;
            string language = Convert.ToString(Properties.GetApplicationProperty("LANGUAGE"));
            var request = new SaveUserDetailsRequest()
            {
                DeviceToken = App.DeviceToken,
                DeviceType = (int)deviceType,
                EmployeeId = App.Employee?.EmployeeId,
                ShopId = Convert.ToString(Properties.GetApplicationProperty("WEBSHOPID", true)),
                LanguageCode = ((Language)Enum.Parse(typeof(Language), language, true)).GetDescription()
            };
            var response = ServiceManager.GetInstance().HttpRequest<CommonResponse>(SoapMethod.SaveDeviceDetails, request, HttpMethod.POST);
            if (response != null &&  !response.Success && _apiCallAttempt < 3)
            {
                _apiCallAttempt++;
                Task.Run(() => SaveUserDetails());
            }
        }

        private bool ValidateData()
        {
            if (string.IsNullOrWhiteSpace(entryUser.Text))
            {
                Common.ShowToast(AppResource.PleaseEnterUserName, 2);
                return false;
            }
            if (string.IsNullOrWhiteSpace(entryPassword.Text))
            {
                Common.ShowToast(AppResource.PleaseEnterPassword, 2);
                return false;
            }

            return true;
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (!_flagGesture) return;
            _flagGesture = false;
            var webShopId = Convert.ToString(Properties.GetApplicationProperty("WEBSHOPID", true));
            var url = Convert.ToString(Properties.GetApplicationProperty("WEBSHOPURL", true));
            var password = Convert.ToString(Properties.GetApplicationProperty("WEBPASSWORD", true));
            var pagePreferences = new PreferencesPage(url, webShopId, password, true);
            NavigationPage.SetTitleIcon(pagePreferences, "icont.png");
            Navigation.PushAsync(pagePreferences);
        }



        private void EntryUser_OnCompleted(object sender, EventArgs e)
        {
            buttonLogin.Focus();
        }

        private void EntryPassword_OnCompleted(object sender, EventArgs e)
        {
            buttonLogin.Focus();
        }

        private void EntryUser_OnFocused(object sender, FocusEventArgs e)
        {
        }

        private async void CheckForUpdate()
        {
            try
            {
                string currentServiceVersion = Convert.ToString(Properties.GetApplicationProperty("SERVICEVERSION", true));
                int currentVersionCode = Common.GetVersionCode();
                if (!string.IsNullOrEmpty(currentServiceVersion))
                {
                    var collections = await DependencyService.Get<IFireStoreRepository<FireStoreDocument>>().GetAllAsync();
                    var updatefor = "i";
#if ANDROID
                    updatefor = "a";
#endif
                    List<FireStoreDocument> updates = collections.Where(m => m.Updatefor.ToLower() == updatefor && m.Version_code > currentVersionCode).OrderByDescending(m => m.Version_code).ToList();
                    foreach (FireStoreDocument up in updates)
                    {
                        if (up.Wsdl_versions.Contains(currentServiceVersion))
                        {
                            if (up.Update_type.ToLower() == "f" && !string.IsNullOrEmpty(up.Downloadurl))
                            {

                                UpdateApp updatePage = new UpdateApp(up);
                                Application.Current.MainPage = new NavigationPage(updatePage);

                                break;
                            }
                            else
                            {
                                await PopupNavigation.PushAsync(new PopUpUpdate(up));
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Firestore Error : ", ex);
            }
        }
    }
}
