/*
 * Shared app-wide helpers. A static class holds string and numeric constants, grouped by the
 * inline comments into filter state, notification flags, master data, extra data, image file names
 * and message names. DeviceManager gathers device, app and service details into one XML document,
 * using GetDeviceMacAddress and Logger, and turns any failure into an empty string.
 * ExtensionMethod maps an enum value to its Description text and turns image bytes into a
 * Xamarin.Forms ImageSource with a fallback picture. ImageUtils downloads raw bytes, Logger writes
 * framed console output, and MasterPageItem is a plain settable model for a menu entry.
 */
using System;
using System.Xml.Linq;
using Xamarin.Essentials;

namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// This class contains the Constant that are required.
    /// </summary>
    public static class Constant
    {
        public const string HELP_URL = "BRIRITRO_TASKFLOW_HELP";
        public const string FIRESTORE_COLLECTION = "Taskflow";
        public const string PUSH_TO_UPDATE_USER_EMAIL = "PUSH_TO_UPDATE_USER_EMAIL";
        public const string PUSH_TO_UPDATE_USER_PASSWORD = "PUSH_TO_UPDATE_USER_PASSWORD";
        public const string PORTAL_SERVICE = "http://portal.example:8120/PrivateApp-portlet/rest/mymessage/saveuserappinfowithfile";

        /// <summary>
        /// The crash-report keys come in a release and a debug pair for each platform, and all four
        /// are compile-time constants.
        /// </summary>
        public const string ANDROID_CRASH_REPORT_KEY = "<ANDROID_APP_SECRET>";
        public const string ANDROID_CRASH_REPORT_KEY_DEBUG = "<ANDROID_APP_SECRET_DEBUG>";
        public const string IOS_CRASH_REPORT_KEY = "<IOS_APP_SECRET>";

        public const string IOS_CRASH_REPORT_KEY_DEBUG = "<IOS_APP_SECRET_DEBUG>";
        /// <summary>
        /// Both service paths are relative and end in a slash, so any text concatenated after them
        /// becomes the next path segment.
        /// </summary>
        public const string EMPLOYEE_IMAGE_PATH = "WebShopImageService.svc/Employee/";
        public const string EMPLOYEE_TASK_ATTACHMENT_PATH = "WebShopDocumentService.svc/EmployeeTaskAttachments/";

        /// <summary>
        /// These are static readonly rather than const, so referencing assemblies read the value at
        /// run time instead of having it copied in when they compile.
        /// </summary>
        public static readonly string BUILD_VERSION = "1.7.4.0";
        public static readonly int BUILD_CODE = 17401;
        /// <summary>
        /// This is built once, during static initialization of Constant, from whatever
        /// AppResource.Build returns at that moment; for example, a Build value of "Build" yields
        /// "(Build 1)".
        /// </summary>
        public static readonly string BUILD_NUMBER = "(" + AppResource.Build + " 1)";
        public static readonly string SALT = "<SALT>";
        public static readonly string PACKAGE_NAME = "com.bellera.taskflow";


        /// <summary>
        /// These four are static readonly, so unlike the const keys around them they cannot be used
        /// as switch case labels or attribute arguments.
        /// </summary>
        public static readonly string FILE_ERROR = "file_error";
        public static readonly string AES_KEY = "aes_key";
        public static readonly string IS_SAVED = "IS_SAVED";
        public static readonly string CONFIG_FILE_PATH = "CONFIG_FILE_PATH";


        /// <summary>
        /// Only the quoted text matters to anything that compares against these keys: renaming a
        /// field is harmless, but changing its string value turns it into a different key.
        /// </summary>
        public const string SETTING_PIN = "SETTINGPIN";
        public const string IS_SETTING_PIN_CHANGED_BY_USER = "ISSETTINGPINCHANGEDBYUSER";
        public const string WSDL_URL = "WSDLURL";
        public const string WEBSHOP_URL = "WEBSHOPURL";
        public const string WEBSHOP_ID = "WEBSHOPID";
        public const string SERVICE_VERSION = "SERVICEVERSION";

        public const string WEB_PASSWORD = "WEBPASSWORD";
        public const string USERNAME = "USERNAME";
        public const string PASSWORD = "PASSWORD";
        public const string LANGUAGE = "LANGUAGE";
        public const string HOMESCREEN = "HOMESCREEN";
        public const string HOMEPAGE = "HOMEPAGE";
        public const string TASKS = "TASKS";
        public const string BOOKINGS = "BOOKINGS";
        public const string ACTIVITIES = "ACTIVITIES";
        public const string IS_FIRST_TIME = "ISFIRSTTIME";

        //Save filter States
        public const string TASK_STATUS_FILTER = "TaskStatusFilter";
        /// <summary>
        /// Each filter and sort key has its own distinct string, so the separately named states
        /// never overwrite one another.
        /// </summary>
        public const string TASK_LINK_FILTER = "TaskLinkFilter";
        public const string TASK_LINK_BOOKING = "TaskLinkBooking";
        public const string TASK_LINK_RENTAL = "TaskLinkRental";
        public const string TASK_LINK_OTHER = "TaskLinkOther";
        public const string MY_TASKS = "MyTasks";
        public const string TASK_TIME_SORT = "TaskTimeSort";
        public const string BOOKING_TIME_SORT = "BookingTimeSort";
        public const string BOOKING_INFRASTRUCTURE_SORT = "BookingInfrastructureSort";
        public const string BOOKING_LINK_FILTER = "BookingLinkFilter";
        public const string ACTIVITY_LINK_FILTER = "ActivityLinkFilter";
        public const string SHOW_BOOKING = "ShowBooking";
        public const string SHOW_ACTIVITIES = "SHOW_ACTIVITIES";
        /// <summary>
        /// ShowBooking is an alias of SHOW_BOOKING; both resolve at compile time to "ShowBooking",
        /// so code using either name matches the same key.
        /// </summary>
        public const string ShowBooking = SHOW_BOOKING;

        //Notification Filter State

        public const string HAS_NOTIFICATION = "HasNotification";
        public const string TASK_NOTI = "TaskNoti";
        public const string TASK_COMMENT_NOTI = "TaskCommentNoti";
        public const string BOOKING_NOTI = "BookingNoti";
        public const string BOOKING_COMMENT_NOTI = "BookingCommentNoti";
        /// <summary>
        /// These PascalCase names are aliases of the four notification keys above, and each pair
        /// yields identical text, so the two spellings are interchangeable.
        /// </summary>
        public const string TaskNoti = TASK_NOTI;
        public const string TaskCommentNoti = TASK_COMMENT_NOTI;
        public const string BookingNoti = BOOKING_NOTI;
        public const string BookingCommentNoti = BOOKING_COMMENT_NOTI;


        //Master Datas
        public const string INFRASTRUCTURES = "Infrastructures";
        public const string WORK_GROUPS = "WorkGroups";
        /// <summary>
        /// WORK_TYPES carries the same text as WORK_GROUPS, so a lookup through either identifier
        /// reaches the same entry.
        /// </summary>
        public const string WORK_TYPES = "WorkGroups";
        public const string PLACES = "Places";

        //Extra Data
        public const string SETDATE = "SetDate";
        public const string LAST_SYNC_DATE = "LastSyncDate";
        public const string EMPLOYEE_ID = "EmployeeId";
        public const string APP_TRACING = "AppTracing";
        public const string AUTO_LOGIN = "AutoLogin";
        public const string LOGIN_DATA = "LoginData";
        public const string TRACING_FILE_PATH = "TracingFilePath";
        /// <summary>
        /// AppTracing and TracingFilePath are aliases with the same values as APP_TRACING and
        /// TRACING_FILE_PATH.
        /// </summary>
        public const string AppTracing = APP_TRACING;
        public const string TracingFilePath = TRACING_FILE_PATH;
        public const string OPTIONAL_BOOKING = "OptionalBooking";
        public const string USER_TYPE = "UserType";
        public const string APP_VERSION = "AppVersion";
        public const string ICONT = "icont.png";
        public const string EntityId = "EntityId";

        public const string NotificationType = "NotificationType";
        public const string SubNotificationType = "SubNotificationType";
        public const string NotificationId = "NotificationId";

        /// <summary>
        /// The unassigned variants all carry an UnAssigned suffix, so their strings never collide
        /// with the matching keys for assigned tasks above.
        /// </summary>
        public const string UNASSIGNED_FROM_TIME = "UnassignedFromTime";
        public const string UNASSIGNED_TO_TIME = "UnassignedToTime";

        public const string TASK_STATUS_FILTER_UNASSIGNED = "TaskStatusFilterUnAssigned";
        public const string TASK_LINK_FILTER_UNASSIGNED = "TaskLinkFilterUnAssigned";
        public const string TASK_LINK_BOOKING_UNASSIGNED = "TaskLinkBookingUnAssigned";
        public const string TASK_LINK_RENTAL_UNASSIGNED = "TaskLinkRentalUnAssigned";
        public const string TASK_LINK_OTHER_UNASSIGNED = "TaskLinkOtherUnAssigned";
        public const string TASK_TIME_SORT_UNASSIGNED = "TaskTimeSortUnAssigned";
        public const string WORK_GROUPS_UNASSIGNED = "WorkGroupsUnAssigned";

        public const string BOOKING_DISPLAY = "BookingDisplay";
        public const string ACTIVITY_DISPLAY = "ActivityDisplay";

        //FCM Params

        public const string NOTIFICATION_TITLE = "gcm.notification.title";
        public const string NOTIFICATION_MESSAGE = "gcm.notification.body";

        public const string TASK_GROUP = "Task.Group";
        public const string BOOKING_GROUP = "Booking.Group";

        public static readonly string TASK_TYPE_ACTIVITY = "1";

        //Images
        public const string LOGO = "logo.png";
        public const string ICN_MENU_TASKS_DEFAULT = "icn_menu_tasks_default.png";
        public const string ICN_MENU_SETTINGS_DEFAULT = "icn_menu_settings_default.png";
        public const string ICN_MENU_UNASSIGN_TASK = "icn_menu_unassign_task.png";
        public const string ICN_MENU_NOTIFICATION = "icn_menu_notification.png";
        public const string ICN_MENU_CREATE_TASK = "icn_menu_create_task.png";
        public const string ICN_MENU_BOOKINGS = "icn_menu_booking.png";
        public const string ICN_MENU_ABOUT_DEFAULT = "icn_menu_about_default.png";
        public const string ICN_MENU_HELP_DEFAULT = "icn_menu_help_default.png";
        public const string ICN_MENU_APPTOUR_DEFAULT = "icn_menu_apptour_default.png";
        public const string ICN_MENU_SIGNOUT_DEFAULT = "icn_menu_signout_default.png";
        public const string ICN_MENU_TASKS_HIGHLIGHTED = "icn_menu_tasks_highlighted.png";
        public const string ICN_MENU_SETTINGS_HIGHLIGHTED = "icn_menu_settings_highlighted.png";
        public const string ICN_MENU_ABOUT_HIGHLIGHTED = "icn_menu_about_highlighted.png";
        public const string ICN_MENU_HELP_HIGHLIGHTED = "icn_menu_help_highlighted.png";
        public const string ICN_MENU_APPTOUR_HIGHLIGHTED = "icn_menu_apptour_highlighted.png";
        public const string ICN_MENU_SIGNOUT_HIGHLIGHTED = "icn_menu_signout_highlighted.png";
        public const string ICN_SOCIAL_FACEBOOK = "icn_social_facebook.png";
        public const string ICN_SOCIAL_LINKEDIN = "icn_social_linkedin.png";
        public const string BTN_QR_CODE = "btn_qr_code.png";
        public const string ICN_SOCIAL_TWITTER = "icn_social_twitter.png";
        public const string ICN_TOPBAR_MENU = "icn_topbar_menu.png";
        public const string CHECK_BOX_GREY_OFF = "check_box_grey_off.png";
        public const string CHECK_BOX_GREY_ON = "check_box_grey_on.png";
        public const string RADIO_BUTTON_ON = "radio_button_on.png";
        public const string RADIO_BUTTON_OFF = "radio_button_off.png";
        public const string ICN_CHECKED = "icn_checked.png";
        /// <summary>
        /// ICN_CHECKED_RADIO names icn_check.png, which is a different file from ICN_CHECKED's
        /// icn_checked.png.
        /// </summary>
        public const string ICN_CHECKED_RADIO = "icn_check.png";
        public const string ICN_UNCHECKED = "icn_unchecked.png";
        public const string ICN_CHECKED_SQUARE = "ic_check_box.png";
        public const string ICN_UNCHECKED_SQUARE = "ic_check_box_outline_blank.png";
        public const string GREEN_ROUND = "green_round.png";


        public const string ICN_DONE_DEFAULT = "icn_done_default.png";
        public const string ICN_DONE_HIGHLIGHTED = "icn_done_highlighted.png";

        public const string ICN_ASSIGN_TASK = "ic_task_assign.png";
        public const string ICN_INDICATOR = "ic_indicator.png";
        public const string ICN_INDICATOR_HIGH = "ic_indicator_highlighted.png";
        public const string ICN_WORKTYPE = "ic_worktype.png";
        public const string ICN_WORKTYPE_HIGH = "ic_worktype_high.png";
        public const string ICN_EMP_SELECTION = "ic_emp_selection.png";
        public const string ICN_DATE = "ic_date_time.png";
        public const string ICN_DATE_HIGH = "ic_date_time_high.png";
        public const string ICN_CHANGE_PASSWORD = "ic_change_password.png";
        public const string ICN_MENU_ACTIVITY = "ic_activities.png";
        public const string API_VERSION = "1.6.0.0";
        public const string CURRENCY = "CURRENCY";
        public const string Separator = "Separator";

        //Messages

        public const string MSG_LANG_CLICK = "LanguageClicked";
        /// <summary>
        /// Anything that compares message names must see identical text, and keeping them as const
        /// gives every reference one shared definition.
        /// </summary>
        public const string MSG_WORK_TYPE_CLICK = "WorkTypeClicked";
        public const string MSG_SKILL_CLICK = "SkillClicked";
        public const string MSG_EMP_CLICK = "EmployeeClicked";
        public const string MSG_TO_CLICK = "ToTimeClicked";
        public const string MSG_SEARCH = "OnSearch";
        public const string MSG_FROM_CLICK = "FromTimeClicked";
        public const string MSG_SAVE_TASK = "SaveTask";
        public const string MSG_WORK_TYPE_SELECT = "WorkTypeSelected";
        public const string MSG_TASK_DELETE = "TaskDelete";
        public const string MSG_TASK_UPDATE = "TaskUpdate";
        public const string MSG_CHANGE_ASSIGNEE = "ChangeAssignee";
        public const string MSG_CHANGE_ASSIGNEE_RES = "ChangeAssigneeRes";
        public const string MSG_EMP_DETAILS = "EmployeeDetails";
        public const string MSG_EMP_LIST_FETCHED = "EmpListFetched";

        public const string MSG_TASK_NOT_ACCESSIBLE = "TaskNotAccessible";
        public const string SPACE = " ";


        public const string ACTIVITY_TIME_SORT = "ActivityTimeSort";
        public const string ACTIVITY_LOCATION_SORT = "ActivityLocationSort";
        public const string LOCATIONS = "LOCATIONS";


    }

    /// <summary>
    /// Builds the device information report.
    /// </summary>
    public static class DeviceManager
    {

        /// <summary>
        /// Generates the customer information.
        /// </summary>
        /// <returns>The customer information.</returns>
        public static string GenerateCustomerInformation()
        {
            // The service call, the culture lookups and the Android package queries all run inside
            // this try, so any exception yields an empty string rather than a partial report.
            try
            {

                // The three user fields are never filled, so the XML always contains fullName,
                // email and userName as empty elements.
                string fullName = string.Empty;
                string email = string.Empty;
                string userName = string.Empty;
                string appName;
                string appPackage;
                string version;
                // This is the current UTC time when the method runs, in milliseconds since the
                // Unix epoch, rounded up by Math.Ceiling; for example, a fractional value of 2.3
                // ms would become "3".
                string installationDate = Convert.ToString(Math.Ceiling((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds));
                // If HttpRequest returns null, the null-conditional leaves wsdlVersion null
                // instead of throwing; a null Result on a non-null response still throws and is
                // caught below.
                string wsdlVersion = DataAccess.ServiceManager.ServiceManager.GetInstance().HttpRequest<DataAccess.Model.GetCurrentWsdlVersion.GetCurrentWsdlVersionResponse>(SoapMethod.GetCurrentWsdlVerion, null, HttpMethod.GET)?.Result.ServiceVersion;
                string deviceName = DeviceInfo.Model;
                // GetDeviceMacAddress returns either a hyphen-separated hex string or the literal
                // NoMac.
                string deviceMacAddress = GetDeviceMacAddress();
                // This joins the parsed Version and the raw VersionString with a space; if Version
                // is null, the result keeps a leading space.
                string deviceOS = DeviceInfo.Version?.ToString() + " " + DeviceInfo.VersionString;
                // RegionInfo requires a specific culture name such as en-US, so a neutral or
                // invariant UI culture makes it throw, and the catch then returns an empty report.
                var region = new System.Globalization.RegionInfo(System.Globalization.CultureInfo.CurrentUICulture.Name);
                var country = region.DisplayName;
                var language = System.Globalization.CultureInfo.CurrentUICulture.DisplayName;



                // These lookups call Android.App.Application directly, so this method works only
                // on Android; the flags value 0 asks the package manager for no extra details.
                var packageManager = Android.App.Application.Context.PackageManager;
                var packageInfo = packageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0);
                version = packageInfo.VersionName;
                appPackage = Android.App.Application.Context.PackageName;
                // The app name is the label that the package manager resolves for this package.
                appName = packageManager.GetApplicationInfo(Android.App.Application.Context.PackageName, 0).LoadLabel(packageManager);
                // The element order is fixed, and a null value such as wsdlVersion becomes an
                // empty element instead of raising an error.
                var xml = new XElement("deviceinfo",
                                       new XElement("fullName", fullName),
                                       new XElement("email", email),
                                       new XElement("userName", userName),
                                       new XElement("appName", appName),
                                       new XElement("appPackage", appPackage),
                                       new XElement("version", version),
                                       new XElement("installationDate", installationDate),
                                       new XElement("wsdlVersion", wsdlVersion),
                                       new XElement("deviceName", deviceName),
                                       new XElement("deviceMacAddress", deviceMacAddress),
                                       new XElement("deviceOS", deviceOS),
                                       new XElement("country", country),
                                       new XElement("language", language));

                // The same serialized text is logged and returned; XElement.ToString produces
                // indented XML.
                Logger.Log(xml.ToString());

                return xml.ToString();
            }
            catch (Exception ex)
            {
                // Because an exception is passed, Logger uses its error format, which adds the
                // exception's message and stack trace.
                Logger.Log("Error in GenerateCustomerInformation : ", ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Returns the address of the first Wi-Fi or Ethernet interface in enumeration order,
        /// whatever its state; other types, such as loopback, are skipped.
        /// </summary>
        static string GetDeviceMacAddress()
        {

            foreach (System.Net.NetworkInformation.NetworkInterface nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {

                if (nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211 || nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet)
                {
                    System.Net.NetworkInformation.PhysicalAddress address = nic.GetPhysicalAddress();
                    // BitConverter writes uppercase hex pairs joined by hyphens, so bytes 0A 1B 2C
                    // 3D 4E 5F give "0A-1B-2C-3D-4E-5F"; an empty address gives an empty string.
                    return BitConverter.ToString(address.GetAddressBytes());
                }
            }
            // This fallback is used when no interface is of a matching type.
            return "NoMac";
        }
    }
    public static class ExtensionMethod
    {
        /// <summary>
        /// Finds the enum's field by the value's name and returns the first Description attribute
        /// on it, or the name itself when the attribute is absent.
        /// </summary>
        public static string GetDescription(this System.Enum element)
        {
            // A value that matches no single field, such as combined flags (which ToString renders
            // as "A, B") or an undefined number, makes GetField return null, and the chained call
            // then throws.
            System.ComponentModel.DescriptionAttribute[] attributes =
                (System.ComponentModel.DescriptionAttribute[])element.GetType().GetField(element.ToString())
                    .GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);

            return attributes.Length > 0 ? attributes[0].Description : element.ToString();
        }
        /// <summary>
        /// A null array gives the bundled profile.png; any other array, even an empty one, is
        /// wrapped as a stream-based source.
        /// </summary>
        public static Xamarin.Forms.ImageSource ToImageSource(this byte[] value)
        {
            try
            {
                Xamarin.Forms.ImageSource img = null;
                if (value != null)
                {
                    // The lambda creates a new MemoryStream each time the source is read, so the
                    // same bytes can be loaded more than once.
                    img = Xamarin.Forms.ImageSource.FromStream(() => new System.IO.MemoryStream(value));
                }
                else
                {
                    img = Xamarin.Forms.ImageSource.FromFile("profile.png");
                }
                return img;
            }
            catch (Exception)
            {
                // Any exception while building the source falls back to the same default picture.
                return Xamarin.Forms.ImageSource.FromFile("profile.png");
            }


        }



    }

    public class ImageUtils
    {
        /// <summary>
        /// Get bytes from image url
        /// </summary>
        /// <returns>The byte from URI.</returns>
        /// <param name="uri">URI.</param>
        public static byte[] GetByteFromUri(string uri)
        {
            // This method never returns null: on any failure, including a null or malformed uri or
            // a network error, the result is an empty array.
            byte[] imagebytes = new byte[0];
            try
            {
                System.Net.WebClient client = new System.Net.WebClient();
                // DownloadData is synchronous, so it blocks the calling thread until the whole
                // response body has arrived.
                imagebytes = client.DownloadData(new Uri(uri));
            }
            catch (Exception)
            {
                imagebytes = new byte[0];
            }
            return imagebytes;
        }
    }


    /// <summary>
    /// Output goes only to Console, framed by banner lines so that each entry stands out in the
    /// device log.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Logs the specified message
        /// </summary>
        /// <param name="msg">Message.</param>
        /// <param name="ex">Ex.</param>

        public static void Log(string msg, Exception ex = null)
        {
            // Without an exception only the message is framed; with one, its Message and
            // StackTrace follow in their own sections.
            if (ex == null)
            {
                Console.WriteLine("-----------------------------TaskFlow Log Start--------------------------------------");
                Console.WriteLine(msg);
                Console.WriteLine("-----------------------------TaskFlow Log End----------------------------------------");
            }
            else
            {
                Console.WriteLine("-----------------------------TaskFlow Error Log Start--------------------------------");
                Console.WriteLine(msg);
                Console.WriteLine("-----------------------------TaskFlow Error Message----------------------------------");
                Console.WriteLine(ex.Message);
                Console.WriteLine("-----------------------------TaskFlow Error StackTrace-------------------------------");
                Console.WriteLine(ex.StackTrace);
                Console.WriteLine("-----------------------------TaskFlow Error Log End----------------------------------");
            }
        }
    }

    /// <summary>
    /// Menu item.
    /// </summary>
    public class MasterPageItem
    {
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the icon source.
        /// </summary>
        /// <value>The icon source.</value>
        public string IconSource
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the type of the target.
        /// </summary>
        /// <value>The type of the target.</value>
        public Type TargetType
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance represents a navigation button
        /// </summary>
        /// <value><c>true</c> if this instance is navigation; otherwise, <c>false</c>.</value>
        public bool IsNavigation
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the automation identifier.
        /// </summary>
        /// <value>The automation identifier.</value>
        public string AutomationID
        {
            get;
            set;
        }


    }
}
