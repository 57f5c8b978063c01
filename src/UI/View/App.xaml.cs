/*
 * Builds the app's start-up state from stored application properties and chooses the first page.
 * The constructor fills in missing preference keys and reads the shop URL, shop id, saved flag and
 * auto-login flag. From those it opens preferences, the login page or the logged-in master page,
 * then checks the app version. Off the UI thread it posts device details to the service and
 * retries failed calls. The static properties hold session values shared with other pages. Static
 * helpers format amounts with the configured currency and separator, and OnStart wires crash
 * reporting to a user prompt.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class App : Xamarin.Forms.Application
    {
        public static List<string> NotificationIds { get; set; }
        public static string EntityId { get; set; }
        public static string NotificationId { get; set; }
        /// <summary>
        /// Set from the stored login response on the auto-login path and read by SaveUserDetails,
        /// which sends a null EmployeeId when it is still unset.
        /// </summary>
        public static Employee Employee { get; set; }
        /// <summary>
        /// Sent unchanged as the device token in every SaveUserDetails request.
        /// </summary>
        public static string DeviceToken { get; set; }
        /// <summary>
        /// Holds the stored UserType, or ACCEPTED when the key is absent, once the constructor has
        /// run.
        /// </summary>
        public static int UserType { get; set; }
        public static EventLogManager EventLogManager { get; set; }
        public static NotificationDb NotificationDb { get; set; }
        public static bool IsTaskCreated { get; set; }
        public static bool IsTracingDialogShown { get; set; }
        /// <summary>
        /// Read by the constructor on the auto-login path. When it holds the number of
        /// EntityType.Task or EntityType.Booking as a string, ShowBooking is set so the landing
        /// page shows bookings.
        /// </summary>
        public static string NotificationType { get; set; }
        public static string SubNotificationType { get; set; }
        /// <summary>
        /// Counts failed SaveUserDetails calls on this App instance and is never reset, so at most
        /// three retries happen, four calls in all.
        /// </summary>
        private int _apiCallAttempt = 0;

        /// <summary>
        /// Both platform services are resolved in the constructor before CheckAppVersion uses them.
        /// </summary>
        private IAppChecker _appChecker;
        private ICloseApplication _closeApp;

        /// <summary>
        /// Steps run in a fixed order: property defaults are written before UserType and the shop
        /// settings are read. The auto-login path returns early, so it skips the shared
        /// NavigationPage setup and the SaveUserDetails call.
        /// </summary>
        public App()
        {
            InitializeComponent();
            this._appChecker = DependencyService.Get<IAppChecker>();
            this._closeApp = DependencyService.Get<ICloseApplication>();
            // Written on every launch, so CreateDefaultParameters later finds the key and never
            // writes its formatted default for SetDate.
            Core.Properties.SetApplicationProperty("SetDate", DateTime.Now.Date, false);
            var separator = Core.Properties.GetApplicationProperty("Separator", false);
            // A missing Separator falls back to None. GetCurrencySymbol then strips all group
            // marks.
            if (separator == null)
            {
                Core.Properties.SetApplicationProperty("Separator", Separator.None.ToString(), false);
            }
            EventLogManager = EventLogManager.Instance;
            // Runs on every launch. CreateDefaultParameters runs only on the unconfigured path.
            InitialiseExtraPreference();
            NotificationDb = new NotificationDb();
            // The fallback is for safety only, because InitialiseExtraPreference has just written
            // UserType when it was missing.
            UserType = Core.Properties.KeyExistInApplicationProperty("UserType", false) ? Convert.ToInt32(Core.Properties.GetApplicationProperty("UserType", false)) : (int)UserTypeEnum.ACCEPTED;
            Page paage;
            var color = Xamarin.Forms.Color.White;
            var hasNavigationBar = false;
            // A blank shop URL or shop id counts as not yet configured. Defaults are then written
            // and an empty preferences page opens with the navigation bar shown.
            if (string.IsNullOrWhiteSpace(Convert.ToString(Core.Properties.GetApplicationProperty("WEBSHOPURL", true))) || string.IsNullOrWhiteSpace(Convert.ToString(Core.Properties.GetApplicationProperty("WEBSHOPID", true))))
            {
                //Create Parameters
                CreateDefaultParameters();
                // LANGUAGE is read after CreateDefaultParameters, so on a first launch it is
                // already English.
                Common.SetLanguage(Convert.ToString(Core.Properties.GetApplicationProperty("LANGUAGE", false)));
                paage = new PreferencesPage(string.Empty, string.Empty, string.Empty, false);
                color = Xamarin.Forms.Color.White;
                hasNavigationBar = true;
            }
            else
            {
                bool isSavedShopUrl = false;
                // A missing IS_SAVED key counts as false, which falls through to the login or
                // auto-login path.
                if (Core.Properties.GetApplicationProperty(Constant.IS_SAVED, false) != null)
                {
                    isSavedShopUrl = Convert.ToBoolean(Core.Properties.GetApplicationProperty(Constant.IS_SAVED, false));
                }
                if (isSavedShopUrl)
                {
                    // Reopens preferences prefilled with the stored URL, id and password rather
                    // than logging in.
                    paage = new PreferencesPage(Convert.ToString(Core.Properties.GetApplicationProperty("WEBSHOPURL", true)), Convert.ToString(Core.Properties.GetApplicationProperty("WEBSHOPID", true)), Convert.ToString(Core.Properties.GetApplicationProperty("WEBPASSWORD", true)), false);
                    color = Xamarin.Forms.Color.White;
                    hasNavigationBar = true;
                }
                else
                {
                    // Ensures the password key exists before later reads. Existing values are
                    // never overwritten.
                    if (!Core.Properties.KeyExistInApplicationProperty("WEBPASSWORD", true))
                        Core.Properties.SetApplicationProperty("WEBPASSWORD", string.Empty, true);
                    // The service is initialised with the shop URL before any request, including
                    // the background SaveUserDetails call.
                    ServiceManager.GetInstance().InitService(Convert.ToString(Core.Properties.GetApplicationProperty("WEBSHOPURL", true)));
                    Common.SetLanguage(Convert.ToString(Core.Properties.GetApplicationProperty("LANGUAGE", false)));
                    if (Convert.ToBoolean(Core.Properties.GetApplicationProperty("AutoLogin", false)))
                    {
                        // Takes the employee from the stored LoginData JSON. This depends on
                        // AutoLogin being set only once LoginData holds a login response with a
                        // Result.
                        Employee = JsonConvert.DeserializeObject<LoginUserResponse>(Convert.ToString(Core.Properties.GetApplicationProperty("LoginData", true))).Result.Employee;
                        if(NotificationType != null && (NotificationType.Equals(((int)EntityType.Task).ToString())
                            || NotificationType.Equals(((int)EntityType.Booking).ToString())))
                        {
                            //Show booking on landing page
                            Core.Properties.SetApplicationProperty("ShowBooking", true, false);
                        }
                        paage = new TaskflowMaster();
                        color = Xamarin.Forms.Color.White;
                        // The master page becomes the main page directly, with no NavigationPage
                        // wrapper. This is the only case in which ChangePage and the display
                        // helpers act.
                        Xamarin.Forms.Application.Current.MainPage = paage;
                        this.CheckAppVersion();
                        // The early return skips the device-details upload below.
                        return;
                    }
                    else
                    {
                        // The login page gets black bar text and no navigation bar.
                        paage = new LoginPage("");
                        color = Xamarin.Forms.Color.Black;
                        hasNavigationBar = false;
                    }
                }
                // Runs for the saved-preferences and login paths, off the constructor's thread.
                Task.Run(() => { SaveUserDetails(); });
            }
            // Every path except auto-login shares this wrapper. Only the bar text colour and the
            // bar visibility differ between paths.
            NavigationPage.SetHasNavigationBar(paage, hasNavigationBar);
            var nav = new NavigationPage(paage);
            nav.Style = Common.GetNavigationBarStyle();
            nav.BarBackgroundColor = Xamarin.Forms.Color.FromHex("#1097D9");
            nav.BarTextColor = color;
            MainPage = nav;
            this.CheckAppVersion();
        }

        /// <summary>
        /// This and the two display helpers below forward to the master page. They do nothing while
        /// any other page, such as the wrapped login page, is the main page.
        /// </summary>
        public void ChangePage(Page changePage)
        {
            var navPage = Application.Current.MainPage;
            if (navPage is TaskflowMaster)
            {
                ((TaskflowMaster)navPage).ChangePage(changePage);
            }
        }

        public void DisplayHelpPage()
        {
            var navPage = Application.Current.MainPage;
            if (navPage is TaskflowMaster)
            {
                ((TaskflowMaster)navPage).DisplayHelpPage();
            }
        }

        public void DisplaySettinsPage()
        {
            var navPage = Application.Current.MainPage;
            if (navPage is TaskflowMaster)
            {
                ((TaskflowMaster)navPage).DisplaySettinsPage();
            }
        }

        /// <summary>
        /// Converts the text with Common.ConvertAmount and then formats it like the double
        /// overload.
        /// </summary>
        public static string GetCurrencySymbol(string amount)
        {
            return GetCurrencySymbol(Common.ConvertAmount(amount));
        }

        /// <summary>
        /// The integer part is grouped with the current culture's format and then reworked by the
        /// Separator setting. Any fraction is appended after a comma. For example, 1234.5 with DOT
        /// gives "€1.234,50", and with COMMA gives "€1,234,50".
        /// </summary>
        public static string GetCurrencySymbol(double amount)
        {
            string symbol = string.Empty;
            // Only EURO, GBP and USD map to a symbol. NONE and every other value give an empty
            // prefix.
            var curr = Core.Properties.GetApplicationProperty("CURRENCY", false);
            if (curr != null)
            {
                switch (curr.ToString())
                {
                    case "EURO":
                        symbol = "€";
                        break;
                    case "GBP":
                        symbol = "£";
                        break;
                    case "USD":
                        symbol = "$";
                        break;
                    case "NONE":
                        symbol = string.Empty;
                        break;
                    default:
                        symbol = string.Empty;
                        break;
                }
            }
            string amtToshow = string.Empty;
            // Worked example with a comma group separator: 1234567 becomes "€1,234,567", and the
            // DOT setting turns it into "€1.234.567". A null or unknown CURRENCY gives no symbol.
            // The amount is written with the invariant culture, so its decimal point is a dot.
            if (amount.ToString(System.Globalization.CultureInfo.InvariantCulture).Contains('.'))
            {
                // Truncation drops the fraction here because the digits are appended separately
                // below. Rounding would be wrong, since 2.99 would print as "3,99".
                amtToshow = symbol + string.Format("{0:#,0}", Math.Truncate(amount));
            }
            else
            {
                amtToshow = symbol + string.Format("{0:#,0}", amount);
            }
            // DOT swaps commas for dots and COMMA swaps dots for commas. NONE, or any other value,
            // removes both, so 1234567 becomes "€1234567".
            var sep = Core.Properties.GetApplicationProperty("Separator", false);
            if (sep != null)
            {
                if (sep.ToString().Equals("DOT"))
                {
                    amtToshow = amtToshow.Replace(",", ".");
                }
                else if (sep.ToString().Equals("COMMA"))
                {
                    amtToshow = amtToshow.Replace(".", ",");
                }
                else
                {
                    amtToshow = amtToshow.Replace(",", string.Empty);
                    amtToshow = amtToshow.Replace(".", string.Empty);
                }
            }
            // The fraction comes from the invariant text, so it keeps every digit written. A
            // single digit is padded, so 0.5 ends in ",50".
            if (amount.ToString(System.Globalization.CultureInfo.InvariantCulture).Contains('.'))
            {
                string decims = amount.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.')[1];
                if (decims.Length == 1)
                    decims = decims + "0";
                amtToshow += "," + decims;
            }
            return amtToshow;
        }

        /// <summary>
        /// Both crash callbacks are assigned before AppCenter.Start, so reports found at start
        /// already go through them.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            AppCenter.LogLevel = Microsoft.AppCenter.LogLevel.Verbose;
            Crashes.ShouldProcessErrorReport = ShouldProcess;
            Crashes.ShouldAwaitUserConfirmation = ConfirmationHandler;
            // The stored shop id is used as the crash-report user id.
            AppCenter.SetUserId(Convert.ToString(Core.Properties.GetApplicationProperty("WEBSHOPID", true)));
            string androidAppCenterKey = string.Empty;
            string iosAppCenterKey = string.Empty;
            androidAppCenterKey = "<android-app-center-secret>";
            iosAppCenterKey = "<ios-app-center-secret>";
            // The single string carries one key per platform, and only the Crashes service is
            // started.
            AppCenter.Start("android=" + androidAppCenterKey
                + ";ios=" + iosAppCenterKey,
                typeof(Crashes));
        }

        /// <summary>
        /// Lets every crash report through to the confirmation step.
        /// </summary>
        bool ShouldProcess(ErrorReport report)
        {
            return true;
        }

        /// <summary>
        /// Any difference from the latest version string, newer or older, shows the warning and
        /// then closes the app once the alert is dismissed. A null or empty latest version skips
        /// the check.
        /// </summary>
        private void CheckAppVersion()
        {
            var actVer = _appChecker.GetLatestVersion();
            if (!string.IsNullOrEmpty(actVer) && !actVer.Equals(_appChecker.GetCurrentVersion()))
            {
                // The alert is queued on the main thread, so it shows after the constructor has
                // assigned MainPage.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResource.Alert, string.Format(AppResource.LatestVersionWarning, actVer), AppResource.Ok);
                    _closeApp.CloseApp();
                });
            }

        }

        /// <summary>
        /// Returning true tells App Center to hold reports until NotifyUserConfirmation is called.
        /// That call comes later, from the action sheet's continuation.
        /// </summary>
        bool ConfirmationHandler()
        {
            Device.BeginInvokeOnMainThread(
                () =>
                {
                    Xamarin.Forms.Application.Current.MainPage
                    .DisplayActionSheet(AppResource.crashDetected, null, null,
                    AppResource.send, AppResource.alwaysSend, AppResource.dontSend)
                    .ContinueWith(
                        (arg) =>
                        {
                            // Any choice other than send or always send, including a dismissed
                            // sheet, is treated as don't send.
                            var userConfirmation = UserConfirmation.DontSend;
                            string action = arg.Result;
                            if (action.Equals(AppResource.send))
                            {
                                userConfirmation = UserConfirmation.Send;
                            }
                            else if (action.Equals(AppResource.alwaysSend))
                            {
                                userConfirmation = UserConfirmation.AlwaysSend;
                            }
                            Crashes.NotifyUserConfirmation(userConfirmation);
                        });
                });
            return true;
        }

        /// <summary>
        /// Writes each listed key only when it is missing, so stored settings survive. The dates
        /// use the day/month/year pattern with 12-hour time and an AM/PM marker.
        /// </summary>
        void CreateDefaultParameters()
        {
            if (!Core.Properties.KeyExistInApplicationProperty("WEBSHOPID", true))
                Core.Properties.SetApplicationProperty("WEBSHOPID", string.Empty, true);
            if (!Core.Properties.KeyExistInApplicationProperty("WEBSHOPURL", true))
                Core.Properties.SetApplicationProperty("WEBSHOPURL", string.Empty, true);
            if (!Core.Properties.KeyExistInApplicationProperty("LANGUAGE", false))
                Core.Properties.SetApplicationProperty("LANGUAGE", Language.English.ToString(), false);
            if (!Core.Properties.KeyExistInApplicationProperty("HOMESCREEN", false))
                Core.Properties.SetApplicationProperty("HOMESCREEN", HomePage.BOOKINGS.ToString(), false);
            if (!Core.Properties.KeyExistInApplicationProperty("WEBPASSWORD", true))
                Core.Properties.SetApplicationProperty("WEBPASSWORD", string.Empty, true);
            if (!Core.Properties.KeyExistInApplicationProperty("HOMEPAGE", false))
                Core.Properties.SetApplicationProperty("HOMEPAGE", HomePage.TASKS.ToString(), false);

            if (!Core.Properties.KeyExistInApplicationProperty("ShowBooking", false))
                Core.Properties.SetApplicationProperty("ShowBooking", false, false);
            if (!Core.Properties.KeyExistInApplicationProperty("HasNotification", false))
                Core.Properties.SetApplicationProperty("HasNotification", false, false);
            if (!Core.Properties.KeyExistInApplicationProperty("USERNAME", true))
                Core.Properties.SetApplicationProperty("USERNAME", string.Empty, true);
            if (!Core.Properties.KeyExistInApplicationProperty("PASSWORD", true))
               Core.Properties.SetApplicationProperty("PASSWORD", string.Empty, true);
            if (!Core.Properties.KeyExistInApplicationProperty("SetDate", false))
                Core.Properties.SetApplicationProperty("SetDate", string.Format("{0:dd/MM/yyyy hh:mm tt}", DateTime.Now), false);
            if (!Core.Properties.KeyExistInApplicationProperty("LastSyncDate", false))
                Core.Properties.SetApplicationProperty("LastSyncDate", string.Format("{0:dd/MM/yyyy hh:mm tt}", DateTime.Now), false);
            if (!Core.Properties.KeyExistInApplicationProperty("ISFIRSTTIME", false))
                Core.Properties.SetApplicationProperty("ISFIRSTTIME", true, false);
        }

        /// <summary>
        /// Sets notification switches to on and link and task filters to ALL. Only keys that are
        /// missing are written.
        /// </summary>
        void InitialiseExtraPreference()
        {
            if (!Core.Properties.KeyExistInApplicationProperty("TaskNoti", false))
                Core.Properties.SetApplicationProperty("TaskNoti", true, false);
            if (!Core.Properties.KeyExistInApplicationProperty("TaskCommentNoti", false))
                Core.Properties.SetApplicationProperty("TaskCommentNoti", true, false);
            if (!Core.Properties.KeyExistInApplicationProperty("BookingNoti", false))
                Core.Properties.SetApplicationProperty("BookingNoti", true, false);
            if (!Core.Properties.KeyExistInApplicationProperty("BookingCommentNoti", false))
                Core.Properties.SetApplicationProperty("BookingCommentNoti", true, false);

            if (!Core.Properties.KeyExistInApplicationProperty("TaskLinkBooking", false))
                Core.Properties.SetApplicationProperty("TaskLinkBooking", (int)Availability.ALL, false);
            if (!Core.Properties.KeyExistInApplicationProperty("TaskLinkRental", false))
                Core.Properties.SetApplicationProperty("TaskLinkRental", (int)Availability.ALL, false);
            if (!Core.Properties.KeyExistInApplicationProperty("TaskLinkOther", false))
                Core.Properties.SetApplicationProperty("TaskLinkOther", (int)Availability.ALL, false);
            if (!Core.Properties.KeyExistInApplicationProperty("MyTasks", false))
                Core.Properties.SetApplicationProperty("MyTasks", (int)Availability.ALL, false);
            if (!Core.Properties.KeyExistInApplicationProperty("WSDLURL", true))
                Core.Properties.SetApplicationProperty("WSDLURL", string.Empty, true);
            if (!Core.Properties.KeyExistInApplicationProperty("LoginData", true))
                Core.Properties.SetApplicationProperty("LoginData", string.Empty, true);
            if (!Core.Properties.KeyExistInApplicationProperty("AppTracing", false))
                Core.Properties.SetApplicationProperty("AppTracing", false, false);
            if (!Core.Properties.KeyExistInApplicationProperty("AutoLogin", false))
                Core.Properties.SetApplicationProperty("AutoLogin", false, false);
            if (!Core.Properties.KeyExistInApplicationProperty("TracingFilePath", false))
                Core.Properties.SetApplicationProperty("TracingFilePath", string.Empty, false);
            if (!Core.Properties.KeyExistInApplicationProperty("OptionalBooking", false))
                Core.Properties.SetApplicationProperty("OptionalBooking", Convert.ToString((int)OptionalBooking.OPTIONAL), false);
            if (!Core.Properties.KeyExistInApplicationProperty("UserType", false))
                Core.Properties.SetApplicationProperty("UserType", Convert.ToString((int)UserTypeEnum.ACCEPTED), false);
            if (!Core.Properties.KeyExistInApplicationProperty("TaskLinkBookingUnAssigned", false))
                Core.Properties.SetApplicationProperty("TaskLinkBookingUnAssigned", (int)Availability.ALL, false);
            if (!Core.Properties.KeyExistInApplicationProperty("TaskLinkRentalUnAssigned", false))
                Core.Properties.SetApplicationProperty("TaskLinkRentalUnAssigned", (int)Availability.ALL, false);
            if (!Core.Properties.KeyExistInApplicationProperty("TaskLinkOtherUnAssigned", false))
                Core.Properties.SetApplicationProperty("TaskLinkOtherUnAssigned", (int)Availability.ALL, false);
            if (!Core.Properties.KeyExistInApplicationProperty("BookingDisplay", false))
                Core.Properties.SetApplicationProperty("BookingDisplay", 0, false);
            if (!Core.Properties.KeyExistInApplicationProperty("ActivityDisplay", false))
                Core.Properties.SetApplicationProperty("ActivityDisplay", (int)ActivityDisplay.Timeline, false);
            // The unassigned window defaults to today: from midnight to one second before the next
            // midnight, which is stored as 11:59 PM.
            if (!Core.Properties.KeyExistInApplicationProperty("UnassignedFromTime", false))
                Core.Properties.SetApplicationProperty("UnassignedFromTime", string.Format("{0:dd/MM/yyyy hh:mm tt}", DateTime.Today), false);
            if (!Core.Properties.KeyExistInApplicationProperty("UnassignedToTime", false))
                Core.Properties.SetApplicationProperty("UnassignedToTime", string.Format("{0:dd/MM/yyyy hh:mm tt}", DateTime.Today.AddDays(1).AddSeconds(-1)), false);
        }

        /// <summary>
        /// Any platform other than Android is reported as iOS. LANGUAGE is parsed ignoring case, so
        /// an unrecognised value makes Enum.Parse throw inside the background task.
        /// </summary>
        void SaveUserDetails()
        {
            var deviceType = Device.RuntimePlatform.Equals(Device.Android) ? (int)DeviceType.Android : (int)DeviceType.iOS;
            var langCode = Convert.ToString(Core.Properties.GetApplicationProperty("LANGUAGE", false));
            // LanguageCode sends the description of the Language value rather than its name.
            var reqest = new SaveUserDetailsRequest
            {
                DeviceToken = DeviceToken,
                DeviceType = deviceType,
                EmployeeId = Employee?.EmployeeId,
                ShopId = Convert.ToString(Core.Properties.GetApplicationProperty("WEBSHOPID", true)),
                LanguageCode =ExtensionMethod.GetDescription((Language)Enum.Parse(typeof(Language), langCode, true))
            };

            var doc = ServiceManager.GetInstance().HttpRequest<CommonResponse>(SoapMethod.SaveDeviceDetails, reqest, HttpMethod.POST, null);
            // Only a returned response with Success false is retried. A null response ends the
            // attempts. Each retry runs on a new task and shares the instance counter.
            if (doc != null && !doc.Success && (_apiCallAttempt < 3))
            {
                _apiCallAttempt++;
                Task.Run(() => { SaveUserDetails(); });
            }
        }
    }
}
